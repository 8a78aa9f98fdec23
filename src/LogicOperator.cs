/// <summary>
/// Enumerates three combining operators: None, And and Or.
/// </summary>
public enum LogicOperator
{
	None,
	And,
	Or
}
