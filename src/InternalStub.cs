/// <summary>
/// Empty internal class with no members, so nothing in it runs.
/// </summary>
internal class InternalStub
{
}
