/// <summary>
/// The level characters: empty, ordinary, bomb, defuse kit, wall, frozen ordinary, torch.
/// </summary>
public static class Symbols
{
    public static char[] symbols = { '0', '1', '2', '3', '4', '5', '6' };
}
