/// <summary>
/// A scene of the quest: the levels, the story and the end of a level
/// </summary>
public class QuestScene : Scene
{
}
