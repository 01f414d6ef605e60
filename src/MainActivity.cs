/// <summary>
/// The page of the app that an AppStatus on the back button's stack returns to.
/// </summary>
public enum MainActivity
{
    Category = 0,
    Search = 1,
    MainPage = 2
}
