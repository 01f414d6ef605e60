/// <summary>
/// Four text kinds numbered 0 to 3; a zero-initialized field reads as ParagraphBegin.
/// </summary>
public enum HTMLTextType
{
    ParagraphBegin = 0,
    ParagraphMiddle = 1,
    ParagraphEnd = 2,
    Paragraph = 3,
}
