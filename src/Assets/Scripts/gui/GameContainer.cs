/// <summary>
/// A group of elements, shown and hidden together
/// </summary>
public class GameContainer : GameElement
{
}
