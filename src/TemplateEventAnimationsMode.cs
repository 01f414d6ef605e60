/*
 * Template event animation commands: Play is 0, then Stop and Reset.
 */
using UnityEngine;

[ExecuteInEditMode]
public enum TemplateEventAnimationsMode
{
    Play,
    Stop,
    Reset
}
