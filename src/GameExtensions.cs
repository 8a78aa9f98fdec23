/*
 * String parsers and an evaluator for logic operators and numeric comparisons. The relation parser
 * returns values that Check then tests against two integers.
 */
using System;


public static class LogicOperatorExtension {
    /// <summary>
    /// Matching ignores case through ToUpper, so "and", "And" and "&amp;&amp;" all give And. Any
    /// other text gives None and false.
    /// </summary>
    public static bool TryParseLogicOperator(this string value, out LogicOperator result) {
        switch (value.ToUpper()) {
            case "AND":
            case "&&":
                result = LogicOperator.And;
                return true;
            case "OR":
            case "||":
                result = LogicOperator.Or;
                return true;
            default:
                result = LogicOperator.None;
                return false;
        }
    }
}

public static class MathRelationExtension {

    /// <summary>
    /// The relation is a bitwise OR of flags, and the result is true if any set flag's comparison
    /// holds. For example, "&gt;=" parses to Equal|Greater, so Check(5, 5) is true through Equal,
    /// while Check(4, 5) is false because neither 4 == 5 nor 4 &gt; 5 holds.
    /// </summary>
    public static bool Check(this MathRelation relation, int a, int b) {
        if ((relation & MathRelation.Equal) == MathRelation.Equal  &&  a == b) {
            return true;
        }
        if ((relation & MathRelation.Less) == MathRelation.Less  &&  a < b) {
            return true;
        }
        if ((relation & MathRelation.Greater) == MathRelation.Greater  &&  a > b) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the exact symbols below are accepted: there is no trimming, and "==", "!=" and "=&gt;"
    /// are rejected.
    /// </summary>
    public static bool TryParseMathRelation(this string value, out MathRelation relation) {
        switch (value) {
            case ">":
                relation = MathRelation.Greater;
                return true;
            case "<":
                relation = MathRelation.Less;
                return true;
            case ">=":
                relation = MathRelation.Equal | MathRelation.Greater;
                return true;
            case "<=":
                relation = MathRelation.Equal | MathRelation.Less;
                return true;
            case "=":
                relation = MathRelation.Equal;
                return true;
            default:
                // On failure the relation is the zero value of the enum.
                relation = (MathRelation) 0;
                return false;
        }
    }
}
