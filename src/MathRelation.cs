/// <summary>
/// A flag set of comparisons whose values combine, so Less | Equal is 3.
/// </summary>
[System.Flags]
public enum MathRelation
{
	Equal = 1,
	Less = 2,
	Greater = 4
}
