using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class LogicDragAndDropXMLSettings
{
    public string attributeWindowTitle = "cim";

    public string attributeItemId = "nolang_csontid";           // a fogalom azonosítója
    public string attributeItemName = "csontnev";                 // a fogalom elnevezése
    public string attributeQuestion = "feladat";
    public string attributeItemLabel = "csontnev";
}

[System.Serializable]
public class LogicDragAndDropDebugSettings
{
    public bool log = false;                    // naplózás bekapcsolása
    public float cursorScale = 0.5f;
}

[System.Serializable]
public class LogicDragAndDropSettings
{    
    // elemek mozgatásának beállítása
    public bool itemCheckOnRelease = false;

    // objektumok kiválasztásának jelölése    
    public Color selectionColor = new Color(180.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f);
    public float selectionSpeed = 5.0f;
    public float selectionTimeGap = 0.5f;

    // objektumok kiemelésének jelölése    
    public Color highlightColor = new Color(50.0f / 255.0f, 180.0f / 255.0f, 50.0f / 255.0f);
    public float highlightSpeed = 2.5f;

    // létrehozandó elemek beállítása
    public int itemCount = 10;                   // létrehozott csontok száma

    // áthelyezésük beállításának adatai
    public float itemMoveSpeed = 10.0f;            // áthelyezési sebesség
    public float itemCorrectDistance = 0.1f;     // érzékenység távolság hibahatár
    public int itemCorrectPixelDistance = 10;     // érzékenység képpont hibahatár  

    // elemek létrehozásának időköze
    public float itemsPopupOnStartInterval = 0.01f;

    // kamera mozgatása
    public bool moveCamera = true;                                 // a kamera mozoghat-e egérrel irányítva a drag-elés során 
    public int moveCameraBorderSize = 100;                          // a kamera mozgatása a képernyő szélein belül e képpontnyi helyen a képernyő szélétől elindulva
    public float moveCameraSpeed = 25.0f;                           // a kamera mozgatásának sebessége
    public float moveCameraDamping = 0.5f;                        // a kamera mozgatásának tehetetlensége        
    
    public DragAndDropBounds[] bounds = new DragAndDropBounds[0];   // mozgási korlátok
    public LogicDragAndDropXMLSettings xml = new LogicDragAndDropXMLSettings();        // fájlkezelési beállítások
    public GameObject hitPlane = null;       // ütközési felületek
    public LogicDragAndDropDebugSettings debug = new LogicDragAndDropDebugSettings();
}
