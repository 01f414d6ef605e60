/*
 * Serializable set of per-cart references and settings: animations, sounds, speeds, running and
 * standing flags, a click collider, a camera, and horses with their colors. It holds no logic of
 * its own.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CartRaceData {

	public Animation animation;
	public Animation animKocsi;
    public Animation animOstor;
    public Animation animLo;
    public AudioSource sound;
	public AudioSource standingSound;
	public float desiredSpeed;
	[HideInInspector]
	public float desiredSpeedAprox;
	public float endSpeed;
	public float endSpeedOffset;
	public bool running;
	public bool standing;
	public Collider menuClickObject;
	public Camera camera;
	public int animProgressPercent;
	public GameObject[] horses;
	public Color[] horseColors;

}
