/// <summary>
/// Round indexes of a topic: the standard round is index 0 and the question-and-answer round
/// index 2.
/// </summary>
public enum Topic_Type
{
    STANDARD = 0,
    QA = 2
}
