/*
 * Holds a snapshot of material shader property values, with each value field placed just after a
 * bool flag whose name matches it. The fields fall into colors, texture tiling/offset vectors,
 * cubemap vectors, plain vectors and floats. Beside them sit five private lists of property names,
 * one per group, which the getters create on first use. AddToAnimateList appends a name to
 * whichever list it is given. Nothing here reads the flags or fills the lists by itself; that
 * happens through these public members.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity serializes the public fields of this struct when it is a field of a serialized object. As
/// a struct it is copied on assignment and when passed by value, so changes made to a copy never
/// reach the original.
/// </summary>
[System.Serializable]
public struct MaterialStruct
{
	/// <summary>
	/// Color group: each bool comes just before the Color with the same suffix. In a default struct
	/// every flag is false and every color is (0,0,0,0), which is transparent black.
	/// </summary>
	public bool animate_Color;
	public Color _Color;
	public bool animate_TintColor;
	public Color _TintColor;
	public bool animate_Emission;
	public Color _Emission;
	public bool animate_Back;
	public Color _Back;
	public bool animate_BackColor;
	public Color _BackColor;
	public bool animate_CapColor;
	public Color _CapColor;
	public bool animate_Color1;
	public Color _Color1;
	public bool animate_Color2;
	public Color _Color2;
	public bool animate_Color3;
	public Color _Color3;
	public bool animate_DarkColor;
	public Color _DarkColor;
	public bool animate_DistortedColor;
	public Color _DistortedColor;
	public bool animate_EmiColor;
	public Color _EmiColor;
	public bool animate_FallbackColor;
	public Color _FallbackColor;
	public bool animate_FresnelColor;
	public Color _FresnelColor;
	public bool animate_HighLightColor;
	public Color _HighLightColor;
	public bool animate_InvisibleColor;
	public Color _InvisibleColor;
	public bool animate_LightColor;
	public Color _LightColor;
	public bool animate_NightColor;
	public Color _NightColor;
	public bool animate_OutlineColor;
	public Color _OutlineColor;
	public bool animate_ReflectColor;
	public Color _ReflectColor;
	public bool animate_RimColor;
	public Color _RimColor;
	public bool animate_SSSColor;
	public Color _SSSColor;
	public bool animate_SpecColor;
	public Color _SpecColor;
	public bool animate_SpecularColor;
	public Color _SpecularColor;
	public bool animate_UnderwaterColor;
	public Color _UnderwaterColor;

	/// <summary>
	/// The _ST suffix follows Unity's naming for a texture's scale and offset, with xy as tiling
	/// and zw as offset. For example, (2,2,0.5,0) repeats the texture twice on each axis and shifts
	/// it half a tile along U. A default struct holds (0,0,0,0) here, which means zero tiling.
	/// </summary>
	public bool animate_MainTex;
	public Vector4 _MainTex_ST;
	public bool animate_Mask;
	public Vector4 _Mask_ST;
	public bool animate_Mask2;
	public Vector4 _Mask2_ST;
	public bool animate_BumpMap;
	public Vector4 _BumpMap_ST;
	public bool animate_Add1;
	public Vector4 _Add1_ST;
	public bool animate_Add2;
	public Vector4 _Add2_ST;
	public bool animate_AlphaBanding;
	public Vector4 _AlphaBanding_ST;
	public bool animate_BaseMap;
	public Vector4 _BaseMap_ST;
	public bool animate_BumpMap0;
	public Vector4 _BumpMap0_ST;
	public bool animate_BumpMap1;
	public Vector4 _BumpMap1_ST;
	public bool animate_BumpMap2;
	public Vector4 _BumpMap2_ST;
	public bool animate_BumpMap3;
	public Vector4 _BumpMap3_ST;
	public bool animate_ColorBanding;
	public Vector4 _ColorBanding_ST;
	public bool animate_Colormap;
	public Vector4 _Colormap_ST;
	public bool animate_DetBump;
	public Vector4 _DetBump_ST;
	public bool animate_Detail;
	public Vector4 _Detail_ST;
	public bool animate_Diffuse0;
	public Vector4 _Diffuse0_ST;
	public bool animate_Diffuse1;
	public Vector4 _Diffuse1_ST;
	public bool animate_Diffuse2;
	public Vector4 _Diffuse2_ST;
	public bool animate_Diffuse3;
	public Vector4 _Diffuse3_ST;
	public bool animate_DispTex;
	public Vector4 _DispTex_ST;
	public bool animate_DistortionMask;
	public Vector4 _DistortionMask_ST;
	public bool animate_EmissiveTex;
	public Vector4 _EmissiveTex_ST;
	public bool animate_Env;
	public Vector4 _Env_ST;
	public bool animate_ExtraBump;
	public Vector4 _ExtraBump_ST;
	public bool animate_Grid;
	public Vector4 _Grid_ST;
	public bool animate_HeightMap;
	public Vector4 _HeightMap_ST;
	public bool animate_Illum;
	public Vector4 _Illum_ST;
	public bool animate_Interference;
	public Vector4 _Interference_ST;
	public bool animate_LegacyLightmap;
	public Vector4 _LegacyLightmap_ST;
	public bool animate_LightMap;
	public Vector4 _LightMap_ST;
	public bool animate_Lit;
	public Vector4 _Lit_ST;
	public bool animate_MainTex2;
	public Vector4 _MainTex2_ST;
	public bool animate_MainTex3;
	public Vector4 _MainTex3_ST;
	public bool animate_MainTexFur;
	public Vector4 _MainTexFur_ST;
	public bool animate_Mask3;
	public Vector4 _Mask3_ST;
	public bool animate_MatCap;
	public Vector4 _MatCap_ST;
	public bool animate_Multiply;
	public Vector4 _Multiply_ST;
	public bool animate_NightTex;
	public Vector4 _NightTex_ST;
	public bool animate_ParallaxMap;
	public Vector4 _ParallaxMap_ST;
	public bool animate_RampTex;
	public Vector4 _RampTex_ST;
	public bool animate_ReflectionTex;
	public Vector4 _ReflectionTex_ST;
	public bool animate_SpecCap;
	public Vector4 _SpecCap_ST;
	public bool animate_SpecGloss;
	public Vector4 _SpecGloss_ST;
	public bool animate_SpecularMap;
	public Vector4 _SpecularMap_ST;
	public bool animate_Sprite;
	public Vector4 _Sprite_ST;
	public bool animate_Texture1;
	public Vector4 _Texture1_ST;
	public bool animate_Texture2;
	public Vector4 _Texture2_ST;
	public bool animate_Tile;
	public Vector4 _Tile_ST;
	public bool animate_Mask1;
	public Vector4 _Mask1_ST;

	/// <summary>
	/// Cubemap textures are kept apart from the 2D texture block even though they are also stored
	/// as _ST vectors, so their names can go into the separate cube list.
	/// </summary>
	public bool animate_Cube;
	public Vector4 _Cube_ST;
	public bool animate_CubeReflection;
	public Vector4 _CubeReflection_ST;
	public bool animate_tCube;
	public Vector4 _tCube_ST;

	/// <summary>
	/// Plain vector properties have no _ST suffix, so their four components are raw values rather
	/// than tiling and offset.
	/// </summary>
	public bool animate_Distort;
	public Vector4 _Distort;
	public bool animate_Scale;
	public Vector4 _Scale;
	public bool animate_UV1;
	public Vector4 _UV1;
	public bool animate_UV2;
	public Vector4 _UV2;
	public bool animate_UV3;
	public Vector4 _UV3;
	public bool animate_UVback;
	public Vector4 _UVback;
	public bool animate_UVbottom;
	public Vector4 _UVbottom;
	public bool animate_UVfront;
	public Vector4 _UVfront;
	public bool animate_UVleft;
	public Vector4 _UVleft;
	public bool animate_UVright;
	public Vector4 _UVright;
	public bool animate_UVtop;
	public Vector4 _UVtop;
	public bool animate_WarpVector;
	public Vector4 _WarpVector;
	public bool animate_WaveSpeed;
	public Vector4 _WaveSpeed;
	public bool animate_Wind;
	public Vector4 _Wind;

	/// <summary>
	/// Float properties start at 0 in a default struct, the same as all the other value fields.
	/// </summary>
	public bool animate_Blend;
	public float _Blend;
	public bool animate_Blend1;
	public float _Blend1;
	public bool animate_Blend2;
	public float _Blend2;
	public bool animate_Blur;
	public float _Blur;
	public bool animate_Cutoff;
	public float _Cutoff;
	public bool animate_Distortion;
	public float _Distortion;
	public bool animate_DistortionStrength;
	public float _DistortionStrength;
	public bool animate_Emi;
	public float _Emi;
	public bool animate_Fill;
	public float _Fill;
	public bool animate_FogMax;
	public float _FogMax;
	public bool animate_FogMin;
	public float _FogMin;
	public bool animate_FogOpacity;
	public float _FogOpacity;
	public bool animate_Glosiness;
	public float _Glosiness;
	public bool animate_Intensity;
	public float _Intensity;
	public bool animate_InvFade;
	public float _InvFade;
	public bool animate_MatcapContrast;
	public float _MatcapContrast;
	public bool animate_Parallax;
	public float _Parallax;
	public bool animate_Refl;
	public float _Refl;
	public bool animate_ReflIndex;
	public float _ReflIndex;
	public bool animate_ReflPow;
	public float _ReflPow;
	public bool animate_ReflStrength;
	public float _ReflStrength;
	public bool animate_RefrIndex;
	public float _RefrIndex;
	public bool animate_RefrInt;
	public float _RefrInt;
	public bool animate_RefrPow;
	public float _RefrPow;
	public bool animate_Roughness;
	public float _Roughness;
	public bool animate_Sat;
	public float _Sat;
	public bool animate_See;
	public float _See;
	public bool animate_Shininess;
	public float _Shininess;
	public bool animate_SkyCapMax;
	public float _SkyCapMax;
	public bool animate_SkyCapMin;
	public float _SkyCapMin;
	public bool animate_Specular;
	public float _Specular;
	public bool animate_TexDistortion;
	public float _TexDistortion;
	public bool animate_Trans;
	public float _Trans;
	public bool animate_WaveScale;
	public float _WaveScale;
	public bool animate_WindSpeed;
	public float _WindSpeed;

	/// <summary>
	/// The float group continues here, with the same flag-then-value pairing.
	/// </summary>
	public bool animate_Depth;
	public float _Depth;
	public bool animate_Displacement;
	public float _Displacement;
	public bool animate_Distance;
	public float _Distance;
	public bool animate_DragOutline;
	public float _DragOutline;
	public bool animate_EmissionLM;
	public float _EmissionLM;
	public bool animate_EnhanceFactor;
	public float _EnhanceFactor;
	public bool animate_FadeOut;
	public float _FadeOut;
	public bool animate_HighlightFactor;
	public float _HighlightFactor;
	public bool animate_LMContrast;
	public float _LMContrast;
	public bool animate_LegacyLightmapVisiblity;
	public float _LegacyLightmapVisiblity;
	public bool animate_LoopDuration;
	public float _LoopDuration;
	public bool animate_Outline;
	public float _Outline;
	public bool animate_RSteps;
	public float _RSteps;
	public bool animate_SSSDistortion;
	public float _SSSDistortion;
	/// <summary>
	/// This flag is named animate_float_Tile rather than animate_Tile because animate_Tile already
	/// flags the _Tile_ST texture vector. The float _Tile and the vector _Tile_ST share one name
	/// stem, so the flags need different names.
	/// </summary>
	public bool animate_float_Tile;
	public float _Tile;
	public bool animate_VCPower;
	public float _VCPower;
	public bool animate_flow;
	public float _flow;
	public bool animate_scale;
	public float _scale;
	public bool animate_speed;
	public float _speed;
	public bool animate_uvDivide;
	public float _uvDivide;
	public bool animate_wave;
	public float _wave;

	/// <summary>
	/// Unity does not serialize private fields unless they are marked SerializeField, so these
	/// lists are not saved with the public values. They are null after load or in a default struct,
	/// which is why every getter below creates its list lazily.
	/// </summary>
	private List<string> animateColorProperties;
	private List<string> animateTextureProperties;
	private List<string> animateCubeProperties;
	private List<string> animateVectorProperties;
	private List<string> animateFloatProperties;

	/// <summary>
	/// Returns the color-name list, creating an empty one when the field is null. Because this is a
	/// struct, the new list is stored only in the instance the call is made on. A copy taken before
	/// the first call still holds null, while copies taken afterwards point to the same list
	/// object.
	/// </summary>
	public List<string> GetAnimateColorPropertiesList()
	{
		if (animateColorProperties == default)
		{
			animateColorProperties	= new List<string>();
		}

		return animateColorProperties;
	}
	/// <summary>
	/// Uses the same lazy pattern as the color list, but for the names of 2D texture properties.
	/// </summary>
	public List<string> GetAnimateTexturePropertiesList()
	{
		if (animateTextureProperties == default)
		{
			animateTextureProperties	= new List<string>();
		}

		return animateTextureProperties;
	}
	/// <summary>
	/// Uses the same lazy pattern for cubemap property names, which are kept apart from the 2D
	/// texture list.
	/// </summary>
	public List<string> GetAnimateCubePropertiesList()
	{
		if (animateCubeProperties == default)
		{
			animateCubeProperties	= new List<string>();
		}

		return animateCubeProperties;
	}
	/// <summary>
	/// Uses the same lazy pattern for plain vector property names.
	/// </summary>
	public List<string> GetAnimateVectorPropertiesList()
	{
		if (animateVectorProperties == default)
		{
			animateVectorProperties	= new List<string>();
		}

		return animateVectorProperties;
	}
	/// <summary>
	/// Uses the same lazy pattern for float property names.
	/// </summary>
	public List<string> GetAnimateFloatPropertiesList()
	{
		if (animateFloatProperties == default)
		{
			animateFloatProperties	= new List<string>();
		}

		return animateFloatProperties;
	}
	/// <summary>
	/// Appends str with no check for duplicates or null, so adding the same name twice lists it
	/// twice. Pass in a list returned by one of the getters above so that the name lands in this
	/// struct's own list.
	/// </summary>
	public void		AddToAnimateList(List<string> list, string str)
	{
		if (list == default)
		{
			list = new List<string>();
		}
		list.Add(str);
	}


}
