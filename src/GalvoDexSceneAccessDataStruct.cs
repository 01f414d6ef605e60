/// <summary>
/// Serializable record of one scene-access reply: validity, dialog flag, reason, remaining weekly
/// limit with its reset date and shop link, user name and lexikon id.
/// </summary>
[System.Serializable]
public class GalvoDexSceneAccessDataStruct {

  public bool valid = false;
  public bool showDialog = false;
  public bool accessValid = false;
  public int limitRemaining = 0;

  public string accessReason = "";
  public string limitResetDate = "";
  public string shopUrl = "http://www.shop.example/shop.php?cmd=software_details&type=galvodex";

  public string username = "";
  public string lexikon_id = "";
}
