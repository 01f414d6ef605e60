/*
 * On start, selects the server named by server, stores logintoken for it, and starts a normal
 * login without waiting for the server coroutine to finish.
 */
using UnityEngine;
using UnityEngine.Networking;

public class OAuthTest : MonoBehaviour
{
    public string server;
    public string logintoken;

    void Start()
    {
        StartCoroutine(app.server.SetAppServer(app.server.GetServerByCoreID(server)));
        app.login.SetTokenFromOAuth(logintoken, server);

        StartCoroutine(app.login.SetupLogin(LoginMethod.Normal));
    }
}
