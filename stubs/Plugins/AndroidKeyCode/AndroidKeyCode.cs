// Stand-in for the Android key code constants that go with the web view plug-in: its
// OnKeyCodeReceived reports the pressed key as Android's own key code number, and BACK is the number
// of the back key (4 on Android).
public static class AndroidKeyCode
{
    public const int BACK = 4;
}
