/*
 * Four serializable flags, play, stop, reset and end, with no logic of their own.
 */
using System;

[Serializable]
public class ChemGameControlClass
{
    public bool play;

    public bool stop;

    public bool reset;

    public bool end;
}
