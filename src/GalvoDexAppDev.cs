using System.Collections;

using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppDev : MonoBehaviour
{

    [Space(10)]
    public string testUrl = string.Empty;

    [HideInInspector]
    public string additionalProperties;
    public bool isDevModeEnabled;

    public virtual void Test()
    {
        StartCoroutine(DoTest());
    }

    private IEnumerator DoTest()
    {
        WWW www = new WWW(testUrl);
        yield return www;
        Debug.Log(www.text);
        Debug.Log(www.error);
    }

    /// <summary>
    /// Moves to the next server when modifier is positive and the previous one when it is negative,
    /// wrapping at either end. A modifier larger than 1 in size can go out of range.
    /// </summary>
    public virtual void ChangeServer(int modifier)
    {
        
        for (int i = 0; i < app.server.servers.Length; i++)
        {
            // Compares by reference. If the active server is not in the list, nothing changes.
            if (app.server.servers[i] == app.server.GetActiveServer())
            {

                if (i + 1 > app.server.servers.Length - 1 && modifier > 0)
                {
                    app.server.SetActiveServer(app.server.servers[0]);
                    i = 0;
                    return; //prevent to send further calls and prevent nulls exceptions on item not found when ended iteration before the cycle ends
                }

                if (i - 1 < 0 && modifier < 0)
                {
                    app.server.SetActiveServer(app.server.servers[app.server.servers.Length - 1]);
                    i = app.server.servers.Length - 1;
                    return; //prevent to send further calls and prevent nulls exceptions on item not found when ended iteration before the cycle ends
                }
                    
                app.server.SetActiveServer(app.server.servers[i + modifier]);
                return; //prevent to send further calls and prevent nulls exceptions on item not found when ended iteration before the cycle ends                
            }
        }
        
    }

    /// <summary>
    /// Uses GetServer with the id "eu".
    /// </summary>
    public virtual void ChangeServerToEu()
    {
        app.server.SetActiveServer( app.server.GetServer("eu") );
    }
}
