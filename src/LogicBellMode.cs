/// <summary>
/// Four bell modes numbered 0 to 3; the zero default is Ring.
/// </summary>
public enum LogicBellMode
{
    Ring = 0,
    Slow = 1,
    Electromagnet = 2,
    Forces = 3,
}
