/*
 * Collects the program's log message texts as public static strings, written in Hungarian and
 * grouped by subsystem, with a WRN_, ERR_ or LOG_ prefix for severity. Several texts are composed
 * from others when the type is initialized: the WRN_OLD_ family starts with WRN_OLD_STUFF_FOUND,
 * and each CREATE_FAILED text ends with ERR_MISSING_PREFAB. The fields are not readonly, so code
 * can replace a text at run time, but composed texts keep the values their parts had at type
 * initialization.
 */
using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/Static/LogMessages")]
public class kLogMessages : kAsset {

    /// <summary>
    /// Base warning that the scene contains one or more outdated scripts. It must stay above the
    /// three texts built from it, because static initializers run in textual order; placed later,
    /// it would still be null when they are composed, and the prefix would be dropped.
    /// </summary>
    public static string WRN_OLD_STUFF_FOUND = "A jelenet egy vagy több elavult scriptet tartalmaz.";
    /// <summary>
    /// Each variant appends, in parentheses, which outdated components were found: texts with their
    /// global settings, animation or sound players and their list versions, or camera controls and
    /// click-walk arrows.
    /// </summary>
    public static string WRN_OLD_TEXTS_FOUND = WRN_OLD_STUFF_FOUND + " (Text, Tex3D vagy Line, illetve ezek globális beállításai)";
    public static string WRN_OLD_PLAYERS_FOUND = WRN_OLD_STUFF_FOUND + " (AnimationPlayer, SoundPlayer vagy ezek listás változata)";
    public static string WRN_OLD_CAMERAS_FOUND = WRN_OLD_STUFF_FOUND + " (CameraControl, ClickWalkArrow)";
    /// <summary>
    /// Says the scene runs without reading external data, so some functions work only partly or not
    /// at all.
    /// </summary>
    public static string WRN_RUNS_WITHOUT_EXTERNAL_DATA = "A jelenet külső adatok beolvasása nélkül fut, emiatt egyes funkciók nem, vagy csak korlátozottan használhatók.";
    

    /// <summary>
    /// The four MISSING texts each name a required setting that was not given: the base URL, the
    /// main category, the subcategory or the project name.
    /// </summary>
    public static string ERR_DATA_MISSING_BASEURL = "A kiindulási URL (baseUrl) nincs megadva.";
    public static string ERR_DATA_MISSING_CATEGORY = "A főkategória neve (category) nincs megadva.";
    public static string ERR_DATA_MISSING_SUBCATEGORY = "Az alkategória neve (subcategory) nincs megadva.";
    public static string ERR_DATA_MISSING_PROJECTNAME = "A projektnév (projectName) nincs megadva.";
    
    /// <summary>
    /// Load failures for the four configuration files named inside the texts; the FORMATERROR group
    /// below reports that the same files were read but could not be parsed.
    /// </summary>
    public static string ERR_DATA_LOADERROR_SERVICE = "A 'service' konfigurációs fájl beolvasása nem sikerült.";
    public static string ERR_DATA_LOADERROR_SERVICE_LANG = "A 'service_lang' konfigurációs fájl beolvasása nem sikerült.";
    public static string ERR_DATA_LOADERROR_DBINIT = "A 'dbinit' konfigurációs fájl beolvasása nem sikerült.";
    public static string ERR_DATA_LOADERROR_DBINIT_LANG = "A 'dbinit_lang' konfigurációs fájl beolvasása nem sikerült.";

    /// <summary>
    /// This is a warning rather than an error, because the text itself says data.xml need not
    /// exist.
    /// </summary>
    public static string WRN_DATA_LOADERROR_DATA_XML = "A 'data.xml' fájl beolvasása nem sikerült (ez nem feltétlenül hiba, nem muszáj léteznie).";
    public static string WRN_DATA_LOADERROR_CONFIG_XML = "A config xml betöltése sikertelen.";
    
    /// <summary>
    /// Parse failures for the four configuration files, plus one for data.xml.
    /// </summary>
    public static string ERR_DATA_FORMATERROR_SERVICE = "Hibás adatformátum. A 'service' konfigurációs fájl elemzése nem sikerült.";
    public static string ERR_DATA_FORMATERROR_SERVICE_LANG = "Hibás adatformátum. A 'service_lang' konfigurációs fájl elemzése nem sikerült.";
    public static string ERR_DATA_FORMATERROR_DBINIT = "Hibás adatformátum. A 'dbinit' konfigurációs fájl elemzése nem sikerült.";
    public static string ERR_DATA_FORMATERROR_DBINIT_LANG = "Hibás adatformátum. A 'dbinit_lang' konfigurációs fájl elemzése nem sikerült.";
    public static string ERR_DATA_FORMATERROR_DATA_XML = "Hibás adatformátum. A 'data.xml' fájl elemzése nem sikerült.";
    
    /// <summary>
    /// Ends with a colon and a space so that the missing key can be appended directly.
    /// </summary>
    public static string ERR_DATA_MISSINGKEY = "Nem létező kulcs: ";
    /// <summary>
    /// The per-file variants name the .txt file that refers to a nonexistent key; the data.xml one
    /// names a missing attribute instead.
    /// </summary>
    public static string ERR_DATA_MISSINGKEY_SERVICE = "Nem létező kulcsra hivatkozás a 'service.txt' fájlban.";
    public static string ERR_DATA_MISSINGKEY_SERVICE_LANG = "Nem létező kulcsra hivatkozás a 'service_lang.txt' fájlban.";
    public static string ERR_DATA_MISSINGKEY_DBINIT = "Nem létező kulcsra hivatkozás a 'dbinit.txt' fájlban.";
    public static string ERR_DATA_MISSINGKEY_DBINIT_LANG = "Nem létező kulcsra hivatkozás a 'dbinit_lang.txt' fájlban.";
    public static string ERR_DATA_MISSINGATTR_DATA_XML = "Nem létező attribútumra hivatkozás a 'data.xml' fájlban.";

    /// <summary>
    /// No internet connection, followed by a timeout while loading the initialization files.
    /// </summary>
    public static string ERR_DATA_NO_INTERNET_CONNECTION = "Nincs internetkapcsolat.";
    public static string ERR_DATA_LOADTIMEOUT = "Időtúllépés az inicializáló fájlok betöltésekor.";

    /// <summary>
    /// Warnings for a failed load of a flag's texture, its small texture and its icon.
    /// </summary>
    public static string WRN_FLAG_LARGE_LOADERROR = "A zászló textúra beolvasása nem sikerült.";
    public static string WRN_FLAG_SMALL_LOADERROR = "A zászló kisméretű textúrájának beolvasása nem sikerült.";
    public static string WRN_FLAG_ICON_LOADERROR = "A zászló ikonjának beolvasása nem sikerült.";
    
    /// <summary>
    /// The only LOG_ text, reporting that the data files were read successfully.
    /// </summary>
    public static string LOG_DATA_LOAD_SUCCESS = "Az adatfájlok beolvasása sikeres.";

    /// <summary>
    /// Text lookups where the key is missing from dbinit_lang.txt, or the node or attribute is
    /// missing from data.xml.
    /// </summary>
    public static string WRN_TEXT_DATA_MISSINGKEY = "A szöveghez tartozó kulcs nem található meg a 'dbinit_lang.txt' fájlban.";
    public static string WRN_TEXT_DATA_MISSINGATTR = "A szöveghez tartozó node és/vagy attribútum nem található meg a 'data.xml' fájlban.";

    /// <summary>
    /// External file failures: a read error, a read timeout, and a file id that is already in the
    /// list because it was loaded before.
    /// </summary>
    public static string ERR_EXTERNAL_LOADERROR = "A külső fájl beolvasása nem sikerült.";
    public static string ERR_EXTERNAL_LOADTIMEOUT = "A külső fájl beolvasása időtúllépés miatt nem sikerült.";
    public static string ERR_EXTERNAL_FILEID_EXISTS = "A fájl id-je már szerepel a listában, korábban betöltésre került.";
    
    /// <summary>
    /// The skin texts cover a failed load, a file whose structure is wrong or not built for the
    /// current platform, its Settings.txt, missing or unset Atlas and Font reference objects, and
    /// its Data file.
    /// </summary>
    public static string ERR_SKIN_LOADERROR = "A skin beolvasása nem sikerült.";
    public static string ERR_SKIN_FORMATERROR = "Hibás adatformátum. A skin fájl szerkezete nem megfelelő vagy nem az aktuális platformhoz készült.";
    public static string ERR_SKIN_SETTINGSERROR = "A skinhez tartozó konfigurációs fájl (Settings.txt) elemzése nem sikerült.";
    public static string ERR_SKIN_MISSING_REFERENCES = "Nincsenek csatolva az Atlas és/vagy Font referenciaobjektumok.";
    public static string ERR_SKIN_MISSING_REPLACEMENTS = "Hiányzó Atlas és/vagy Font beállítás a referenciaobjektumokon.";
    public static string ERR_SKIN_DATA_FORMATERROR = "Hiba a skin beállításait tartalmazó fájlban. A 'Data' fájl elemzése nem sikerült.";

    /// <summary>
    /// Error for a camera type that requires a target but has none attached.
    /// </summary>
    public static string ERR_CAM_NOTARGET = "Nincs csatolva target objektum. Az ilyen típusú kameráknak kötelező megadni targetet, anélkül nem működik.";
    /// <summary>
    /// Starts with a space and reads as the end of a sentence about a camera, so it is meant to
    /// follow a camera name. It says the target and the camera share a position and that a
    /// differently placed target is needed.
    /// </summary>
    public static string ERR_CAM_TARGET_POSITION = " kameránál a target pozíciója ugyanaz, mint a kamera pozíciója. Különböző pozíciójú targetet kell megadni a hibamentes működéshez!";
    /// <summary>
    /// Error for a FirstPerson camera that has no CharacterController attached.
    /// </summary>
    public static string ERR_CAM_FPS_NOCONTROLLER = "A kamerára nincs csatolva CharacterController komponens. A FirstPerson típusú kamerának kötelező megadni egy controllert, anélkül nem működik.";
    
    /// <summary>
    /// Camera list checks: duplicate names only warn, while an empty list or null entries are
    /// errors, and the null text asks to fill in or remove those entries.
    /// </summary>
    public static string WRN_CAMERAS_DUPLICATED_NAMES = "A kameralistában egy vagy több kamera neve azonos. Célszerű egyedileg elnevezni őket.";
    public static string ERR_CAMERAS_EMPTY = "A kameralista üres, egy kamera sincs rácsatolva.";
    public static string ERR_CAMERAS_MISSING = "A kameralistára egy vagy több kamera nincs felcsatolva, értékük null. Pótold a hiányzó kamerákat vagy töröld a listából a szükségtelen elemeket.";

    /// <summary>
    /// Distance zoom checks: the minimum is above the current distance, the maximum is below it, or
    /// the minimum is not smaller than the maximum, which the last text states as a rule.
    /// </summary>
    public static string WRN_ZOOM_MINIMUM_DISTANCE = "A kamerazoom minimális távolsága nagyobb mint az aktuális távolság.";
    public static string WRN_ZOOM_MAXIMUM_DISTANCE = "A kamerazoom maximális távolsága kisebb mint az aktuális távolság.";
    public static string WRN_ZOOM_MAX_GREATER_THAN_MIN = "A kamerazoom minmumértékének kisebbnek kell lennie a maximumnál.";
    
    /// <summary>
    /// The same three checks for field-of-view zoom, measured against the current angle of view.
    /// </summary>
    public static string WRN_ZOOM_FOV_MINIMUM_DISTANCE = "Az látószöges kamerazoom minimális értéke nagyobb mint az aktuális látószög.";
    public static string WRN_ZOOM_FOV_MAXIMUM_DISTANCE = "Az látószöges kamerazoom maximális távolsága kisebb mint az aktuális látószög.";
    public static string WRN_ZOOM_FOV_MAX_GREATER_THAN_MIN = "Az látószöges kamerazoom minmumértékének kisebbnek kell lennie a maximumnál.";
    
    /// <summary>
    /// The same three checks again for orthographic zoom, measured against the current size.
    /// </summary>
    public static string WRN_ZOOM_ORTHO_MINIMUM_DISTANCE = "Az ortografikus kamerazoom minimális értéke nagyobb mint az aktuális kiterjedés.";
    public static string WRN_ZOOM_ORTHO_MAXIMUM_DISTANCE = "Az ortografikus kamerazoom maximális távolsága kisebb mint az aktuális kiterjedés.";
    public static string WRN_ZOOM_ORTHO_MAX_GREATER_THAN_MIN = "Az ortografikus kamerazoom minmumértékének kisebbnek kell lennie a maximumnál.";
    
    /// <summary>
    /// The leading space lets this read as a second sentence when appended; it suggests that a
    /// prefab may be missing.
    /// </summary>
    public static string ERR_MISSING_PREFAB = " Talán hiányzik a prefab?";
    /// <summary>
    /// Creation failures for the click arrow, virtual joystick, camera fader and line marker symbol
    /// objects.
    /// </summary>
    public static string ERR_ARROW_CREATE_FAILED = "Az Fps Click Arrow objektum létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_JOYSTICK_CREATE_FAILED = "A Virtual Joystick objektum létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_FADER_CREATE_FAILED = "A Camera Fader objektum létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_LINESYMBOL_CREATE_FAILED = "A jelölővonal szimbólumának létrehozása nem sikerült."  + ERR_MISSING_PREFAB;

    /// <summary>
    /// Creation failures for the 2D text parts, each naming in parentheses whether the part is a
    /// GUIText or a GUITexture.
    /// </summary>
    public static string ERR_TEXT2D_TEXT_CREATE_FAILED = "A 2D-s feliratobjektum (GUIText) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TEXT2D_BACKGROUND_CREATE_FAILED = "A 2D-s felirat háttérobjektum (GUITexture) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TEXT2D_FLAG_CREATE_FAILED = "A 2D-s zászló objektum (GUITexture) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TEXT2D_HINT_CREATE_FAILED = "A 2D-s hint objektum (GUITexture) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TEXT2D_SELECTION_CREATE_FAILED = "A 2D-s feliratot kijelölő objektum (GUITexture) létrehozása nem sikerült." + ERR_MISSING_PREFAB;

    /// <summary>
    /// Creation failures for the 3D flag and hint objects.
    /// </summary>
    public static string ERR_TEXT3D_FLAG_CREATE_FAILED = "A 3D-s zászló objektum létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TEXT3D_HINT_CREATE_FAILED = "A 3D-s hint objektum létrehozása nem sikerült." + ERR_MISSING_PREFAB;

    /// <summary>
    /// Creation failures for the title text, its shadow, its ellipsis helper and its icon.
    /// </summary>
    public static string ERR_TITLE_TEXT_CREATE_FAILED = "A címfelirat-objektum (GUIText) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TITLE_SHADOW_CREATE_FAILED = "A címfelirat-árnyékobjektum (GUIText) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TITLE_ELLIPSIZE_CREATE_FAILED = "A címfelirat-segédobjektum (GUIText) létrehozása nem sikerült." + ERR_MISSING_PREFAB;
    public static string ERR_TITLE_ICON_CREATE_FAILED = "A címfelirat ikonjának (GUITexture) létrehozása nem sikerült." + ERR_MISSING_PREFAB;

    /// <summary>
    /// Creation failure for the sound player's lead animation.
    /// </summary>
    public static string ERR_SOUND_PLAYER_LEAD_ANIMATION_CREATE_FAILED = "A vezérlő animáció (Animation) létrehozása nem sikerült." + ERR_MISSING_PREFAB;

    /// <summary>
    /// Animation player texts: the maximum length could not be set, likely because the playlist is
    /// empty or no animations are attached; the index is out of range or the list is empty; or no
    /// attached animation has a clip.
    /// </summary>
    public static string ERR_ANIMATION_PLAYER_LENGTH = "Nem sikerült beállítani a lejátszás maximális hosszát. Valószínűleg a lejátszási listában nincs egy elem sem, vagy nincsenek felcsatolva animációk.";
    public static string ERR_ANIMATION_PLAYER_INVALID_INDEX = "A megadott index a határokon kívül esik, vagy a lejátszási lista nem tartalmaz egy elemet sem.";
    public static string ERR_ANIMATION_PLAYER_INVALID_ITEM = "Az 'animations' tömbre nincs felcsatolva egyetlen animáció sem, vagy a felcsatoltak egyike sem rendelkezik clip-pel.";

    /// <summary>
    /// The same three texts for the sound player, with sounds in place of animations.
    /// </summary>
    public static string ERR_SOUND_PLAYER_LENGTH = "Nem sikerült beállítani a lejátszás maximális hosszát. Valószínűleg a lejátszási listában nincs egy elem sem, vagy nincsenek felcsatolva hangok.";
    public static string ERR_SOUND_PLAYER_INVALID_INDEX = "A megadott index a határokon kívül esik, vagy a lejátszási lista nem tartalmaz egy elemet sem.";
    public static string ERR_SOUND_PLAYER_INVALID_ITEM = "A 'sounds' tömbre nincs felcsatolva egyetlen hang sem, vagy a felcsatoltak egyike sem rendelkezik clip-pel.";

    /// <summary>
    /// The scene could not load because of a wrong name or index, or because the scene is not in
    /// the build settings list.
    /// </summary>
    public static string ERR_SCENE_CANNOT_LOAD = "A scene betöltése nem sikerült. Hibásan megadott név vagy index, de lehetséges, hogy a scene nincs felvéve a listába (Build Settings... menüpont alatt).";

    /// <summary>
    /// The text game needs at least one active, visible text, and this warning says there is none.
    /// </summary>
    public static string WRN_TEXTGAME_NO_GAME_ITEMS = "Jelenleg egyetlen aktív (és látható) felirat sincs, ami lehetővé tenné a szöveges játékot.";
    
    /// <summary>
    /// Error for a URL that could not be opened.
    /// </summary>
    public static string ERR_URL_CANNOT_OPEN = "Az URL megnyitása nem lehetséges.";

    /// <summary>
    /// Deprecation warning for the OnCameraFaded handler, naming the two handlers to use instead.
    /// </summary>
    public static string WRN_DEPRECATED_EVENT_CAMERAFADED = "Az OnCameraFaded eseménykezelő használata helytelenített. Használd helyette az OnCameaFadedOut vagy OnCameraFadingIn metódusokat.";

    /// <summary>
    /// Related scenes could not be downloaded, or their data could not be parsed.
    /// </summary>
    public static string ERR_RELATED_DOWNLOAD_ERROR = "A kapcsolódó jelenetek letöltése sikertelen.";
    public static string ERR_RELATED_FORMAT_ERROR = "A kapcsolódó jelenetek adatformátuma hibás, az adatok elemzése nem sikerült.";
}
