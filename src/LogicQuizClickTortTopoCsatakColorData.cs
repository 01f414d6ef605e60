using UnityEngine;

/// <summary>
/// One colour of LogicQuizClickTortTopoCsatak: the material picked from the menu (matched by its
/// name) and the renderers that take it. name is rebuilt in the editor from the material and
/// renderer names.
/// </summary>
[System.Serializable]
public class LogicQuizClickTortTopoCsatakColorData
{
    public string name;
    public Material material;
    public Renderer[] renderers = new Renderer[0];
}
