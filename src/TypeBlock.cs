/// <summary>
/// The ordinary kinds come first, in the order of GameplayManager.spritesSimpleBlock; the specials
/// follow.
/// </summary>
public enum TypeBlock
{
    Block1,
    Block2,
    Block3,
    Block4,
    Block5,
    Block6,
    Block7,
    Block8,
    Block9,
    Block10,
    Block11,
    Block12,
    Block13,
    Block14,
    Block15,
    Block16,
    Block17,
    Block18,
    Block19,
    Block20,
    Block21,
    Block22,
    Block23,
    Block24,
    Block25,
    Block26,
    Block27,
    Block28,
    Block29,
    Block30,
    Wall, DiffuseKit, Bomb, Tourch
}
