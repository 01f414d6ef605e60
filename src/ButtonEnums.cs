/// <summary>
/// Three button enums, where each first member is zero and the default.
/// </summary>
public enum ButtonNextAlign { Bottom, Side }
public enum ButtonValue { positive, negative, neutral, custom }
public enum ButtonActivityType { Custom, Control, Tool }
