/// <summary>
/// Category kinds for the render player menu; None is 0 and the default, with Menu and Custom
/// listed after the subject categories.
/// </summary>
public enum RenderPlayerMenuSyntheticCategoryType
{
    None,

    Muveszetek, 
    Oskor, 
    Okor, 
    Kozepkor,
    Ujkor,
    Modernkor,
    
    Technika, 
    Kozlekedes, 
    Gazdasag, 
    Foldrajz, 
    Termeszetismeret, 
    Elovilag, 
    Ember,
    KemiaSzerves, 
    KemiaSzervetlen, 
    KemiaAltalanos, 
    Fizika, 
    Matematika, 
    Zene,

    Menu, 
    Custom
}
