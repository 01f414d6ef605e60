/*
 * Drives shader properties of this object's renderer materials from public settings slots, one per
 * material slot, up to 20. Awake copies the slots into an array, reads each slot's animate flags
 * by reflection, lists the flagged property names in that slot and copies the slots back. Each
 * frame Update refreshes the array from the slots and writes each listed value onto the matching
 * material instance. SetStartingValues fills the slots from the shared materials' current values
 * while keeping existing flags, and SetAnimateProperty sets one flag. The name arrays tie shader
 * property names to struct field names.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimateMultiMaterial : MonoBehaviour
{

	/// <summary>
	/// Slot N holds the settings for renderer material N. Materials past the twentieth have no
	/// slot, and GetArrayElements and SetArrayElements copy only the first length slots, where
	/// length is the renderer's material count.
	/// </summary>
	public MaterialStruct material0;
	public MaterialStruct material1;
	public MaterialStruct material2;
	public MaterialStruct material3;
	public MaterialStruct material4;
	public MaterialStruct material5;
	public MaterialStruct material6;
	public MaterialStruct material7;
	public MaterialStruct material8;
	public MaterialStruct material9;
	public MaterialStruct material10;
	public MaterialStruct material11;
	public MaterialStruct material12;
	public MaterialStruct material13;
	public MaterialStruct material14;
	public MaterialStruct material15;
	public MaterialStruct material16;
	public MaterialStruct material17;
	public MaterialStruct material18;
	public MaterialStruct material19;

	Renderer m_renderer;
	/// <summary>
	/// Working copies of the slots, sized to the material count; Awake and Update read and fill
	/// these rather than the public fields.
	/// </summary>
	MaterialStruct[] materialStructs;
	int length;
	/// <summary>
	/// These loop counters are fields, not locals, and are reused by Awake, Update and the inner
	/// loops of SetStartingValues. A loop running on them must not call another method that loops
	/// with them.
	/// </summary>
	int i;
	int j;

	/// <summary>
	/// Color properties: each name needs a Color field of the same name on MaterialStruct and a
	/// bool flag field named animate plus the name, so _Color pairs with animate_Color.
	/// </summary>
	string[] colorProperties = new string[] {
		"_Color",   
		"_TintColor",   
		"_Emission",    
		"_Back",    
		"_BackColor",   
		"_CapColor",    
		"_Color1",  
		"_Color2",  
		"_Color3",  
		"_DarkColor",   
		"_DistortedColor",  
		"_EmiColor",    
		"_FallbackColor",   
		"_FresnelColor",    
		"_HighLightColor",  
		"_InvisibleColor",  
		"_LightColor",  
		"_NightColor",  
		"_OutlineColor",    
		"_ReflectColor",    
		"_RimColor",    
		"_SSSColor",    
		"_SpecColor",   
		"_SpecularColor",   
		"_UnderwaterColor"
	};

	/// <summary>
	/// Texture properties: the value field is the name plus _ST, a Vector4 holding scale in x,y and
	/// offset in z,w, and the flag is animate plus the name. _Tile also appears in the float list;
	/// its texture fields are _Tile_ST and animate_Tile.
	/// </summary>
	string[] textureProperties = new string[]{
		"_MainTex", 
		"_Mask",    
		"_Mask2",   
		"_BumpMap", 
		"_Add1",    
		"_Add2",    
		"_AlphaBanding",    
		"_BaseMap", 
		"_BumpMap0",    
		"_BumpMap1",    
		"_BumpMap2",    
		"_BumpMap3",    
		"_ColorBanding",    
		"_Colormap",    
		"_DetBump", 
		"_Detail",  
		"_Diffuse0",    
		"_Diffuse1",    
		"_Diffuse2",    
		"_Diffuse3",    
		"_DispTex", 
		"_DistortionMask",  
		"_EmissiveTex", 
		"_Env", 
		"_ExtraBump",   
		"_Grid",    
		"_HeightMap",   
		"_Illum",   
		"_Interference",
		"_LegacyLightmap",  
		"_LightMap",    
		"_Lit", 
		"_MainTex2",    
		"_MainTex3",    
		"_MainTexFur",  
		"_Mask3",   
		"_MatCap",  
		"_Multiply",    
		"_NightTex",    
		"_ParallaxMap", 
		"_RampTex", 
		"_ReflectionTex",   
		"_SpecCap", 
		"_SpecGloss",   
		"_SpecularMap", 
		"_Sprite",  
		"_Texture1",    
		"_Texture2",    
		"_Tile",    
		"_Mask1",   
	};

	/// <summary>
	/// Cube properties use the same _ST and flag naming as textures and are applied through texture
	/// scale and offset.
	/// </summary>
	string[] cubeProperties = new string[]{
		"_Cube",    
		"_CubeReflection",  
		"_tCube"
	};

	/// <summary>
	/// Vector properties map to a Vector4 field of the same name plus an animate flag.
	/// </summary>
	string[] vectorProperties = new string[] {
		"_Distort",
		"_Scale",
		"_UV1",
		"_UV2",
		"_UV3",
		"_UVback",
		"_UVbottom",
		"_UVfront",
		"_UVleft",
		"_UVright",
		"_UVtop",
		"_WarpVector",
		"_WaveSpeed",
		"_Wind",
	};

	/// <summary>
	/// Float properties map to a float field of the same name. The flag is animate plus the name,
	/// except for _Tile, whose flag is animate_float_Tile so it stays apart from the texture flag
	/// animate_Tile.
	/// </summary>
	string[] floatProperties = new string[]{
		"_Blend",   
		"_Blend1",  
		"_Blend2",  
		"_Blur",    
		"_Cutoff",  
		"_Distortion",  
		"_DistortionStrength",  
		"_Emi", 
		"_Fill",    
		"_FogMax",  
		"_FogMin",  
		"_FogOpacity",  
		"_Glosiness",   
		"_Intensity",   
		"_InvFade", 
		"_MatcapContrast",  
		"_Parallax",    
		"_Refl",    
		"_ReflIndex",   
		"_ReflPow", 
		"_ReflStrength",    
		"_RefrIndex",   
		"_RefrInt", 
		"_RefrPow", 
		"_Roughness",   
		"_Sat", 
		"_See", 
		"_Shininess",   
		"_SkyCapMax",   
		"_SkyCapMin",   
		"_Specular",    
		"_TexDistortion",   
		"_Trans",   
		"_WaveScale",   
		"_WindSpeed",   
		"_Depth",   
		"_Displacement",    
		"_Distance",    
		"_DragOutline", 
		"_EmissionLM",  
		"_EnhanceFactor",   
		"_FadeOut", 
		"_HighlightFactor", 
		"_LMContrast",  
		"_LegacyLightmapVisiblity",
		"_LoopDuration",    
		"_Outline", 
		"_RSteps",  
		"_SSSDistortion",   
		"_Tile",    
		"_VCPower", 
		"_flow",    
		"_scale",   
		"_speed",   
		"_uvDivide",   	
		"_wave",    
	};

	bool [,] animateColorProperties;
	bool [,] animateTextureProperties;
	bool [,] animateVectorProperties;
	bool [,] animateCubeProperties;
	bool [,] animateFloatProperties;
	Vector4 tempVector4;
	Vector2 tempVector2;
	string tempString;

	System.Type structType;
	/// <summary>
	/// Flag fields found by name, one per entry of the matching name array and at the same index.
	/// </summary>
	System.Reflection.FieldInfo [] structAnimateColorFields;
	System.Reflection.FieldInfo [] structAnimateTextureFields;
	System.Reflection.FieldInfo [] structAnimateVectorFields;
	System.Reflection.FieldInfo [] structAnimateCubeFields;
	System.Reflection.FieldInfo [] structAnimateFloatFields;
	/// <summary>
	/// Value fields at the same indexes, named as the property, or as the property plus _ST for
	/// textures and cubes; Update finds them by comparing Name.
	/// </summary>
	List <System.Reflection.FieldInfo> structColorFields;
	List <System.Reflection.FieldInfo> structTextureFields;
	List <System.Reflection.FieldInfo> structVectorFields;
	List <System.Reflection.FieldInfo> structCubeFields;
	List <System.Reflection.FieldInfo> structFloatFields;
	System.Reflection.FieldInfo _temp;
	// Use this for initialization
	void Awake()
	{
		m_renderer = GetComponent<Renderer>();
		// Renderer.materials returns this renderer's own material instances, so values written in
		// Update change only this object, not the shared material assets.
		length = m_renderer.materials.Length; 
		materialStructs = new MaterialStruct[length];
		GetArrayElements();

		// Element 0 supplies the struct type, so Awake needs the renderer to have at least one
		// material; with none the array is empty and this index throws.
		structType = materialStructs[0].GetType();
		structAnimateColorFields = new System.Reflection.FieldInfo[colorProperties.Length];
		structAnimateTextureFields = new System.Reflection.FieldInfo[textureProperties.Length];
		structAnimateVectorFields = new System.Reflection.FieldInfo[vectorProperties.Length];
		structAnimateCubeFields = new System.Reflection.FieldInfo[cubeProperties.Length];
		structAnimateFloatFields = new System.Reflection.FieldInfo[floatProperties.Length];
		// Each list starts with one null per name because the List indexer can only replace
		// existing entries; an empty list would throw on the index assignments below.
		structColorFields = new List <System.Reflection.FieldInfo>(new System.Reflection.FieldInfo [colorProperties.Length]);
		structTextureFields = new List <System.Reflection.FieldInfo>(new System.Reflection.FieldInfo [textureProperties.Length]);
		structVectorFields = new List <System.Reflection.FieldInfo>(new System.Reflection.FieldInfo [vectorProperties.Length]);
		structCubeFields = new List <System.Reflection.FieldInfo>(new System.Reflection.FieldInfo [cubeProperties.Length]);
		structFloatFields = new List <System.Reflection.FieldInfo>(new System.Reflection.FieldInfo [floatProperties.Length]);
		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			for ( j = 0; j < colorProperties.Length; j++) 
			{
				// GetField returns null for a name MaterialStruct lacks, and GetValue on that null
				// throws, so every name in these arrays needs both of its fields on the struct.
				structAnimateColorFields[j] = structType.GetField("animate" + colorProperties[j]);
				structColorFields[j] = structType.GetField(colorProperties[j]);
				if (System.Convert.ToBoolean(structAnimateColorFields[j].GetValue(materialStructs[i]))) 
				{
					// When slot i's flag is true, the name goes into slot i's list, which Update
					// reads each frame. The element is changed in place in the array, and
					// SetArrayElements later copies it back to the public field.
					materialStructs[i].AddToAnimateList(materialStructs[i].GetAnimateColorPropertiesList(), colorProperties[j]);
				}
			}
		}

		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			for ( j = 0; j < textureProperties.Length; j++) 
			{
				structAnimateTextureFields[j] = structType.GetField("animate" + textureProperties[j]);
				// Texture value fields carry the _ST suffix, so _MainTex is read from _MainTex_ST.
				structTextureFields[j] = structType.GetField(textureProperties[j] + "_ST");
				if (System.Convert.ToBoolean(structAnimateTextureFields[j].GetValue(materialStructs[i]))) 
				{
					materialStructs[i].AddToAnimateList(materialStructs[i].GetAnimateTexturePropertiesList(), textureProperties[j]);
				}
			}
		}

		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			for ( j = 0; j < cubeProperties.Length; j++) 
			{
				structAnimateCubeFields[j] = structType.GetField("animate" + cubeProperties[j]);
				structCubeFields[j] = structType.GetField(cubeProperties[j] + "_ST");
				if (System.Convert.ToBoolean(structAnimateCubeFields[j].GetValue(materialStructs[i]))) 
				{
					materialStructs[i].AddToAnimateList(materialStructs[i].GetAnimateCubePropertiesList(), cubeProperties[j]);
				}
			}
		}

		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			for ( j = 0; j < vectorProperties.Length; j++) 
			{
				structAnimateVectorFields[j] = structType.GetField("animate" + vectorProperties[j]);
				structVectorFields[j] = structType.GetField(vectorProperties[j]);

				if (System.Convert.ToBoolean(structAnimateVectorFields[j].GetValue(materialStructs[i]))) 
				{
					materialStructs[i].AddToAnimateList(materialStructs[i].GetAnimateVectorPropertiesList(), vectorProperties[j]);
				}
			}
		}

		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			for ( j = 0; j < floatProperties.Length; j++) 
			{
				// Builds the flag name: _Tile gives animate_float_Tile, while _Cutoff gives
				// animate_Cutoff.
				if ( floatProperties[j] == ("_Tile") ) 
				{
					tempString = "_float";
				}
				else
				{
					tempString = "";
				}
				structAnimateFloatFields[j] = structType.GetField("animate" + tempString + floatProperties[j]);
				structFloatFields[j] = structType.GetField(floatProperties[j]);
				if (System.Convert.ToBoolean(structAnimateFloatFields[j].GetValue(materialStructs[i]))) 
				{
					materialStructs[i].AddToAnimateList(materialStructs[i].GetAnimateFloatPropertiesList(), floatProperties[j]);
				}
			}
		}
		// Copies the array, with its updated animate lists, back into the public slots, because
		// Update reloads the array from those slots every frame.
		SetArrayElements();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Reloads the array so that the values currently in the public slots are the ones applied
		// this frame.
		GetArrayElements();
		for (i = 0; i < m_renderer.materials.Length; i++) 
		{
			// Skips empty material slots; a missing or destroyed material converts to false.
			if (m_renderer.materials[i]) {
				foreach(string a in materialStructs[i].GetAnimateColorPropertiesList() )
				{
					// Linear search of the value fields for the one named like the listed
					// property. For a list holding _Color it finds field _Color and sets that
					// color on material i. The search runs every frame for every listed name.
					for(j=0; j< structColorFields.Count; j++)
					{
						if(structColorFields[j].Name.Equals(a))
						{
							_temp = structColorFields[j];
							m_renderer.materials[i].SetColor(a, (Color)_temp.GetValue(materialStructs[i]));
						}
					}
				}
				foreach(string a in materialStructs[i].GetAnimateTexturePropertiesList())
				{
					for(j=0; j< structTextureFields.Count; j++)
					{
						// Listed names have no suffix, so the match adds _ST to reach the value
						// field.
						if(structTextureFields[j].Name.Equals(a + "_ST"))
						{
							_temp = structTextureFields[j];
							// Splits the Vector4: x,y become the texture scale and z,w the offset,
							// so (2, 2, 0.5, 0) tiles the texture twice each way and shifts it
							// half a texture along x.
							tempVector4 = (Vector4)_temp.GetValue(materialStructs[i]);
							tempVector2.x = tempVector4.x;
							tempVector2.y = tempVector4.y;
							m_renderer.materials[i].SetTextureScale(a, tempVector2);
							tempVector2.x = tempVector4.z;
							tempVector2.y = tempVector4.w;

							m_renderer.materials[i].SetTextureOffset(a, tempVector2);
						}
					}
				}
				foreach(string a in materialStructs[i].GetAnimateVectorPropertiesList() )
				{
					for(j=0; j< structVectorFields.Count; j++)
					{
						
						if(structVectorFields[j].Name.Equals(a))
						{
							_temp = structVectorFields[j];
							tempVector4 = (Vector4)_temp.GetValue(materialStructs[i]);
							m_renderer.materials[i].SetVector(a, tempVector4);
						}
					}
				}
				foreach(string a in materialStructs[i].GetAnimateCubePropertiesList())
				{
					for(j=0; j< structCubeFields.Count; j++)
					{
						if(structCubeFields[j].Name.Equals(a + "_ST"))
						{
							_temp = structCubeFields[j];
							tempVector4 = (Vector4)_temp.GetValue(materialStructs[i]);
							tempVector2.x = tempVector4.x;
							tempVector2.y = tempVector4.y;
							m_renderer.materials[i].SetTextureScale(a, tempVector2);
							tempVector2.x = tempVector4.z;
							tempVector2.y = tempVector4.w;
							m_renderer.materials[i].SetTextureOffset(a, tempVector2);
						}
					}
				}
				foreach(string a in materialStructs[i].GetAnimateFloatPropertiesList() )
				{
					for(j=0; j< structFloatFields.Count; j++)
					{
						if(structFloatFields[j].Name.Equals(a))
						{
							_temp = structFloatFields[j];
							// The unboxing cast needs the field to hold exactly a float; any other
							// numeric type throws InvalidCastException.
							m_renderer.materials[i].SetFloat(a, (float)_temp.GetValue(materialStructs[i]));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies slots 0 to length-1 from the public fields into the array, stopping at the first
	/// index not below length. With length 3 it copies material0 to material2 and returns at the
	/// length &gt; 3 check. Array entries past index 19 are left untouched.
	/// </summary>
	public void GetArrayElements()
	{

		if(length > 0)
		{
			materialStructs[0] = material0;
		}
		else
		{
			return;
		}

		if(length > 1)
		{
			materialStructs[1] = material1;
		}
		else
		{
			return;
		}

		if(length > 2)
		{
			materialStructs[2] = material2;
		}
		else
		{
			return;
		}
		if(length > 3)
		{
			materialStructs[3] = material3;
		}
		else
		{
			return;
		}
		if(length > 4)
		{
			materialStructs[4] = material4;
		}
		else
		{
			return;
		}
		if(length > 5)
		{
			materialStructs[5] = material5;
		}
		else
		{
			return;
		}
		if(length > 6)
		{
			materialStructs[6] = material6;
		}
		else
		{
			return;
		}
		if(length > 7)
		{
			materialStructs[7] = material7;
		}
		else
		{
			return;
		}
		if(length > 8)
		{
			materialStructs[8] = material8;
		}
		else
		{
			return;
		}
		if(length > 9)
		{
			materialStructs[9] = material9;
		}
		else
		{
			return;
		}
		if(length > 10)
		{
			materialStructs[10] = material10;
		}
		else
		{
			return;
		}
		if(length > 11)
		{
			materialStructs[11] = material11;
		}
		else
		{
			return;
		}
		if(length > 12)
		{
			materialStructs[12] = material12;
		}
		else
		{
			return;
		}
		if(length > 13)
		{
			materialStructs[13] = material13;
		}
		else
		{
			return;
		}
		if(length > 14)
		{
			materialStructs[14] = material14;
		}
		else
		{
			return;
		}
		if(length > 15)
		{
			materialStructs[15] = material15;
		}
		else
		{
			return;
		}
		if(length > 16)
		{
			materialStructs[16] = material16;
		}
		else
		{
			return;
		}
		if(length > 17)
		{
			materialStructs[17] = material17;
		}
		else
		{
			return;
		}
		if(length > 18)
		{
			materialStructs[18] = material18;
		}
		else
		{
			return;
		}
		if(length > 19)
		{
			materialStructs[19] = material19;
		}
	}

	/// <summary>
	/// Mirror of GetArrayElements: copies the first length array entries back into the public
	/// fields, up to material19.
	/// </summary>
	public void SetArrayElements()
	{

		if(length > 0)
		{
			material0 = materialStructs[0] ;
		}
		else
		{
			return;
		}

		if(length > 1)
		{
			material1 = materialStructs[1];
		}
		else
		{
			return;
		}

		if(length > 2)
		{
			material2 = materialStructs[2];
		}
		else
		{
			return;
		}
		if(length > 3)
		{
			material3 = materialStructs[3];
		}
		else
		{
			return;
		}
		if(length > 4)
		{
			material4 = materialStructs[4];
		}
		else
		{
			return;
		}
		if(length > 5)
		{
			material5 = materialStructs[5];
		}
		else
		{
			return;
		}
		if(length > 6)
		{
			material6 = materialStructs[6];
		}
		else
		{
			return;
		}
		if(length > 7)
		{
			material7 = materialStructs[7];
		}
		else
		{
			return;
		}
		if(length > 8)
		{
			material8 = materialStructs[8];
		}
		else
		{
			return;
		}
		if(length > 9)
		{
			material9 = materialStructs[9];
		}
		else
		{
			return;
		}
		if(length > 10)
		{
			material10 = materialStructs[10];
		}
		else
		{
			return;
		}
		if(length > 11)
		{
			material11 = materialStructs[11];
		}
		else
		{
			return;
		}
		if(length > 12)
		{
			material12 = materialStructs[12];
		}
		else
		{
			return;
		}
		if(length > 13)
		{
			material13 = materialStructs[13];
		}
		else
		{
			return;
		}
		if(length > 14)
		{
			material14 = materialStructs[14];
		}
		else
		{
			return;
		}
		if(length > 15)
		{
			material15 = materialStructs[15];
		}
		else
		{
			return;
		}
		if(length > 16)
		{
			material16 = materialStructs[16];
		}
		else
		{
			return;
		}
		if(length > 17)
		{
			material17 = materialStructs[17];
		}
		else
		{
			return;
		}
		if(length > 18)
		{
			material18 = materialStructs[18];
		}
		else
		{
			return;
		}
		if(length > 19)
		{
			material19 = materialStructs[19];
		}
	}

	/// <summary>
	/// Rebuilds all 20 slots from the renderer's shared materials. Each slot gets the current value
	/// of every listed property its material has, and the animate flag for that property is carried
	/// over from the slot's previous contents.
	/// </summary>
	public void SetStartingValues()
	{
		// m_renderer is set only by Awake, so the renderer is looked up here when this runs before
		// Awake.
		if(m_renderer == null)
		{
			m_renderer = GetComponent<Renderer>();
		}
		// Fresh default slots to fill. Anything not written below ends up at its default, flags
		// included: properties a material lacks, slots for null materials and slots past the
		// material count.
		MaterialStruct [] tempStructs = new MaterialStruct[20];
		// Snapshot of the current slots, used only to read their existing animate flags.
		MaterialStruct [] structsArray = new MaterialStruct[]{material0, material1, material2, material3, material4, material5, material6, material7, material8, material9, material10, material11, material12, material13, material14, material15, material16, material17, material18, material19};
		object boxedStruct = new object ();
		// sharedMaterials reads the material assets without creating per-renderer instances.
		for(int i= 0; i < m_renderer.sharedMaterials.Length; i++)
		{
			if(m_renderer.sharedMaterials[i] != null)
			{
				for(j = 0; j < colorProperties.Length; j++)
				{
					// Each property has its own try, so a missing struct field or failed read is
					// logged and the remaining properties still fill.
					try
					{
						if(m_renderer.sharedMaterials[i].HasProperty(colorProperties[j]))
						{
							// The slot is held as one object while its fields are set by
							// reflection and is then cast back. For a value type, SetValue on
							// tempStructs[i] directly would change only a temporary boxed copy.
							boxedStruct = tempStructs[i];
							boxedStruct.GetType().GetField(colorProperties[j]).SetValue(boxedStruct, m_renderer.sharedMaterials[i].GetColor(colorProperties[j]));
							boxedStruct.GetType().GetField("animate"+ colorProperties[j]).SetValue(boxedStruct, structsArray[i].GetType().GetField("animate"+ colorProperties[j]).GetValue(structsArray[i]));

							tempStructs[i] = (MaterialStruct)boxedStruct;
						}
					}
					catch(System.Exception e)
					{
						Debug.LogError(e);
					}
				}
				for(j = 0; j < textureProperties.Length; j++)
				{
					try
					{
						if(m_renderer.sharedMaterials[i].HasProperty(textureProperties[j]))
						{
							boxedStruct = tempStructs[i];
							// Packs scale into x,y and offset into z,w, the same layout Update
							// splits back out.
							tempVector4 = new Vector4(m_renderer.sharedMaterials[i].GetTextureScale(textureProperties[j]).x, m_renderer.sharedMaterials[i].GetTextureScale(textureProperties[j]).y, m_renderer.sharedMaterials[i].GetTextureOffset(textureProperties[j]).x, m_renderer.sharedMaterials[i].GetTextureOffset(textureProperties[j]).y);
							boxedStruct.GetType().GetField(textureProperties[j] + "_ST").SetValue(boxedStruct, tempVector4);
							boxedStruct.GetType().GetField("animate"+ textureProperties[j]).SetValue(boxedStruct, structsArray[i].GetType().GetField("animate"+ textureProperties[j]).GetValue(structsArray[i]));
							tempStructs[i] = (MaterialStruct)boxedStruct;

						}
					}
					catch(System.Exception e)
					{
						Debug.LogError(e);
					}
				}
				for(j = 0; j < cubeProperties.Length; j++)
				{
					try
					{
						if(m_renderer.sharedMaterials[i].HasProperty(cubeProperties[j]))
						{
							boxedStruct = tempStructs[i];
							tempVector4 = new Vector4(m_renderer.sharedMaterials[i].GetTextureScale(cubeProperties[j]).x, m_renderer.sharedMaterials[i].GetTextureScale(cubeProperties[j]).y, m_renderer.sharedMaterials[i].GetTextureOffset(cubeProperties[j]).x, m_renderer.sharedMaterials[i].GetTextureOffset(cubeProperties[j]).y);
							boxedStruct.GetType().GetField(cubeProperties[j] + "_ST").SetValue(boxedStruct, tempVector4);
							boxedStruct.GetType().GetField("animate"+ cubeProperties[j]).SetValue(boxedStruct, structsArray[i].GetType().GetField("animate"+ cubeProperties[j]).GetValue(structsArray[i]));
							tempStructs[i] = (MaterialStruct)boxedStruct;

						}
					}
					catch(System.Exception e)
					{
						Debug.LogError(e);
					}
				}
				for(j = 0; j < vectorProperties.Length; j++)
				{
					try
					{
						if(m_renderer.sharedMaterials[i].HasProperty(vectorProperties[j]))
						{							
							boxedStruct = tempStructs[i];
							boxedStruct.GetType().GetField(vectorProperties[j]).SetValue(boxedStruct, m_renderer.sharedMaterials[i].GetVector(vectorProperties[j]));
							boxedStruct.GetType().GetField("animate"+ vectorProperties[j]).SetValue(boxedStruct, structsArray[i].GetType().GetField("animate"+ vectorProperties[j]).GetValue(structsArray[i]));
							tempStructs[i] = (MaterialStruct)boxedStruct;
						}
					}
					catch(System.Exception e)
					{
						Debug.LogError(e);
					}
				}
				for(j = 0; j < floatProperties.Length; j++)
				{
					try
					{
						if ( floatProperties[j] == ("_Tile") ) 
						{
							tempString = "_float";
						}
						else
						{
							tempString = "";
						}
						if(m_renderer.sharedMaterials[i].HasProperty(floatProperties[j]))
						{
							boxedStruct = tempStructs[i];
							boxedStruct.GetType().GetField(floatProperties[j]).SetValue(boxedStruct, m_renderer.sharedMaterials[i].GetFloat(floatProperties[j]));
							// The carried-over flag uses the same _float rule as Awake, so _Tile
							// reads and writes animate_float_Tile.
							boxedStruct.GetType().GetField("animate"+ tempString + floatProperties[j]).SetValue(boxedStruct, structsArray[i].GetType().GetField("animate"+ tempString + floatProperties[j]).GetValue(structsArray[i]));
							tempStructs[i] = (MaterialStruct)boxedStruct;
						}
					}
					catch(System.Exception e)
					{
						Debug.LogError(e);
					}
				}
			}
		}
		// All 20 slots are overwritten, including those beyond the renderer's material count.
		material0 = tempStructs[0];
		material1 = tempStructs[1] ;
		material2 = tempStructs[2] ;
		material3 = tempStructs[3] ;
		material4 = tempStructs[4] ;
		material5 = tempStructs[5] ;
		material6 = tempStructs[6] ;
		material7 = tempStructs[7] ;
		material8 = tempStructs[8] ;
		material9 = tempStructs[9] ;
		material10 = tempStructs[10] ;
		material11 = tempStructs[11] ;
		material12 = tempStructs[12] ;
		material13 = tempStructs[13] ;
		material14 = tempStructs[14] ;
		material15 = tempStructs[15] ;
		material16 = tempStructs[16] ;
		material17 = tempStructs[17] ;
		material18 = tempStructs[18] ;
		material19 = tempStructs[19] ;
	}

	/// <summary>
	/// Sets the flag field animate plus property on slot index. property is the suffix as it
	/// appears in the field name, so _Color sets animate_Color and _float_Tile sets the float flag
	/// for _Tile. An index outside 0 to 19 matches no case and changes nothing. The animate lists
	/// that Update reads are not rebuilt here.
	/// </summary>
	public void SetAnimateProperty(int index, bool b, string property)
	{
		try
		{
		object boxedStruct = new object();

		// Each case copies its slot into one object, sets the flag by reflection and casts the
		// object back into the same field, the same round trip SetStartingValues uses.
		switch(index)
		{
			case 0:
			boxedStruct = material0;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material0 = (MaterialStruct)boxedStruct;
			break;

			case 1:
				boxedStruct = material1;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material1 = (MaterialStruct)boxedStruct;
			break;

			case 2:
				boxedStruct = material2;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material2 = (MaterialStruct)boxedStruct;
			break;

			case 3:
				boxedStruct = material3;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material3 = (MaterialStruct)boxedStruct;
			break;

			case 4:
				boxedStruct = material4;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material4 = (MaterialStruct)boxedStruct;
			break;

			case 5:
				boxedStruct = material5;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material5 = (MaterialStruct)boxedStruct;
			break;

			case 6:
				boxedStruct = material6;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material6 = (MaterialStruct)boxedStruct;
			break;

			case 7:
				boxedStruct = material7;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material7 = (MaterialStruct)boxedStruct;
			break;

			case 8:
				boxedStruct = material8;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material8 = (MaterialStruct)boxedStruct;
			break;

			case 9:
				boxedStruct = material9;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material9 = (MaterialStruct)boxedStruct;
			break;

			case 10:
				boxedStruct = material10;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material10 = (MaterialStruct)boxedStruct;
			break;

			case 11:
				boxedStruct = material11;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material11 = (MaterialStruct)boxedStruct;
			break;

			case 12:
				boxedStruct = material12;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material12 = (MaterialStruct)boxedStruct;
			break;

			case 13:
				boxedStruct = material13;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material13 = (MaterialStruct)boxedStruct;
			break;

			case 14:
				boxedStruct = material14;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material14 = (MaterialStruct)boxedStruct;
			break;

			case 15:
				boxedStruct = material15;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material15 = (MaterialStruct)boxedStruct;
			break;

			case 16:
				boxedStruct = material16;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material16 = (MaterialStruct)boxedStruct;
			break;

			case 17:
				boxedStruct = material17;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material17 = (MaterialStruct)boxedStruct;
			break;

			case 18:

				boxedStruct = material18;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material18 = (MaterialStruct)boxedStruct;
			break;

			case 19:
				boxedStruct = material19;
			boxedStruct.GetType().GetField("animate" + property).SetValue(boxedStruct, b);
			material19 = (MaterialStruct)boxedStruct;
			break;
		}
		}
		catch(System.Exception e)
		{
			// A property with no matching flag field makes GetField return null, and the SetValue
			// call throws before the cast back. The slot therefore keeps its old value, and both
			// the error and the property name are logged.
			Debug.LogError(e);
			Debug.LogError(property);
		}
	}
}
