using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The parts of the project's service object that a test needs, as the service's scene holds them: a
/// "Service" root, components added on it, and the k/kService registry fields set to them the way
/// kService.CreateQuickReferences sets them (each static field whose type is the component's). All
/// registry fields start empty, so nothing is left over from another test. The root's kService is not
/// added (its Awake loads a whole project); a kService that is never woken stands for it in the registry.
/// </summary>
public sealed class ServiceParts
{
    public readonly GameObject root;

    public ServiceParts()
    {
        Reset();
        root = new GameObject("Service");
        kService.service = root;
        // The service's own kService, never woken (its Awake loads a whole project), on an inactive child:
        // kEvents delivers to receivers only while kService.self is set.
        var main = new GameObject("Service Main");
        main.SetActive(false);
        main.transform.SetParent(root.transform);
        kService.self = main.AddComponent<kService>();
        k.self = kService.self;
        k.service = kService.self;
        // kEvents sends to the cameras and windows as well; the camera manager starts with none.
        var cameras = new GameObject("Camera");
        cameras.SetActive(false);
        cameras.transform.SetParent(root.transform);
        Register(cameras.AddComponent<kCameraManager>());
    }

    /// <summary>Empties the registry and puts the service's static data and switches back to their start.</summary>
    public static void Reset()
    {
        ClearRegistry();
        kData.service = null;
        kData.dbinit = null;
        kData.language = new LanguageStruct();
        kData.secondaryLanguage = new LanguageStruct();
        kData.languages = new LanguageStruct[0];
        kData.supportedLanguages = new SupportedLanguageStruct[0];
        kData.config = new ConfigStruct();
        kData.defaultLanguage = "";
        kPopupMenu.items = new PopupMenuItemStruct[0];
        kGlobals.sceneStarted = false;
        kGlobals.textToSpeech = false;
        kGlobals.languageId = "hu";
        kConverter.ClearRTLCache();
    }

    /// <summary>Empties the k/kService registry fields: the references of an earlier scene are gone with it.</summary>
    public static void ClearRegistry()
    {
        foreach (Type holder in new[] { typeof(k), typeof(kService) })
        {
            foreach (FieldInfo field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
            }
        }
    }

    /// <summary>Adds the component on the service root and makes it the registry's reference of its type.</summary>
    public T Add<T>() where T : Component
    {
        T component = root.AddComponent<T>();
        Register(component);
        // The events reach the service object by a broadcast to kService's object, which is the root in
        // the scene; here they reach the root as a receiver with the same broadcast.
        if (component is kEvents events) events.AddToReceivers(root, MessageSendingMethod.Broadcast);
        return component;
    }

    public static void Register(Component component)
    {
        foreach (Type holder in new[] { typeof(k), typeof(kService) })
        {
            foreach (FieldInfo field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType == component.GetType()) field.SetValue(null, component);
            }
        }
    }
}
