// The app's levels, written as the plainest objects, components and field wiring that the scripts
// use (no Unity scene files). Level 0: splash and login. Level 1: the app (Level1.cs).
using System;
using UnityEngine;

public static partial class Levels
{
    public static void Register()
    {
        Engine.RegisterLevel(0, BuildLevel0);
        Engine.RegisterLevel(1, BuildLevel1);
    }

    /// <summary>A new object under the parent (a root when null) with those components.</summary>
    public static GameObject Obj(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A text on a mesh, as EZ GUI's SpriteText is.</summary>
    public static GameObject Text(string name, GameObject parent, string text = "")
    {
        GameObject go = Obj(name, parent, typeof(MeshRenderer), typeof(SpriteText));
        go.GetComponent<SpriteText>().Text = text;
        return go;
    }

    /// <summary>The SpriteText of a new text object.</summary>
    public static SpriteText Label(string name, GameObject parent, string text = "") { return Text(name, parent, text).GetComponent<SpriteText>(); }

    /// <summary>An EZ GUI control that sends the method to the script when it is tapped.</summary>
    public static T Control<T>(string name, GameObject parent, MonoBehaviour target, string method) where T : AutoSpriteControlBase
    {
        GameObject go = Obj(name, parent, typeof(MeshRenderer), typeof(T));
        var control = go.GetComponent<T>();
        control.scriptWithMethodToInvoke = target;
        control.methodToInvoke = method;
        return control;
    }

    private static void BuildLevel0()
    {
        GameObject splash = Obj("splash", null, typeof(Bootstrap));
        Obj("hide", null, typeof(MeshRenderer));

        GameObject api = Obj("ClientServerAPI", null, typeof(ClientServerAPI), typeof(ServerEventController));
        var clientServerAPI = api.GetComponent<ClientServerAPI>();
        clientServerAPI.serverEventController = api.GetComponent<ServerEventController>();
        api.GetComponent<ServerEventController>().clientScript = clientServerAPI;

        GameObject panel = Obj("loginPanel", null, typeof(LoginPanelController));
        var login = panel.GetComponent<LoginPanelController>();
        login.errorText = Text("errorText", panel);
        login.background = Obj("splashBackground", panel, typeof(MeshRenderer));
        login.userNameText = Text("usernameLabel", panel, "Username");
        login.passwordText = Text("passwordLabel", panel, "Password");
        login.userNameField = Control<UITextField>("usernameField", panel, login, "usernameInputCallback").gameObject;
        login.passwordField = Control<UITextField>("passwordField", panel, login, "passwordInputCallback").gameObject;
        Control<UIButton>("loginButton", panel, login, "loginWasPressed");
        Control<UIButton>("helpButton", panel, login, "loginHelpButtonPressed");
        Control<UIButton>("splashButton", panel, splash.GetComponent<Bootstrap>(), "didSelectSplash");
        login.eventManager = api;
        login.clientScript = clientServerAPI;
        login.hide = GameObject.Find("hide");
        foreach (Transform child in panel.transform) child.gameObject.SetActive(false);

        GameObject ad = Obj("remoteMessaging", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(MessageResponder));
        Control<UIButton>("close", ad, splash.GetComponent<Bootstrap>(), "closeAddTapped");
        ad.SetActive(false);

        var bootstrap = splash.GetComponent<Bootstrap>();
        bootstrap.loginPanel = panel;
        bootstrap.clientServerAPI = clientServerAPI;
        bootstrap.remoteMessaging = ad;
    }
}
