/// <summary>
/// Lets the user pick a custom picture for the game in the editor, as EditCardTexture does for a card.
/// </summary>
public class EditGameTexture : EditCardTexture {
}
