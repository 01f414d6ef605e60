/*
 * Serializable data holders: one pairs an action type with an id, the other names a receiver
 * object, its sending method and a flag that defaults to true.
 */
using System;
using UnityEngine;

[Serializable]
public class TemplateEventActionData
{
    public TemplateEventActionType type;

    public string id;

    public TemplateEventActionData(TemplateEventActionType _type, string _id)
    {
        type = _type;
        id = _id;
    }
}

[Serializable]
public class EventReceiverStruct
{
    public GameObject receiver;
    public MessageSendingMethod sendingMethod;
    public bool receiveAfterSceneStarted = true;
}
