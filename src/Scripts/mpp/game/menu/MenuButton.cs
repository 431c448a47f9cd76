/// <summary>
/// Menu button enum with a single member, None, whose value is 0.
/// </summary>
public enum MenuButton
{
    None,
}
