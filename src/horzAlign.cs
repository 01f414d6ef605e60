public enum horzAlign
{
    None,
    Left,
    Center,
    Right
}
