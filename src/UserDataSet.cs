using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every saved UserData record, as DataManager stores it in one file.
/// </summary>
[System.Serializable]
public class UserDataSet {
	public List<UserData> dataSet = new List<UserData>();
}
