/*
 * Holds one cell's code 0–5: 0 is empty, 1–4 is a triangle turned in 90° steps, and 5 is a
 * rectangle. In play mode Awake spawns a solid triangle and rectangle under level plus ghost
 * copies, all hidden. The code is stored only as which renderer is enabled and the triangle's Y
 * rotation. SetCombinationNumber and GetCombinationNumber write and read that code, while the
 * ghost methods show a preview without touching filled.
 */
using UnityEngine;


[System.Serializable]
public class TangramColliders
{
	public Collider triangle0;
	public Collider triangle90;
	public Collider triangle180;
	public Collider triangle270;
	public Collider rectangle;
}

[System.Serializable]
public class TangramPrimitives
{
	/// <summary>
	/// Prefabs cloned once per cell in Awake.
	/// </summary>
	public GameObject rectangle;
	public GameObject triangle;
	public GameObject ghostRectangle;
	public GameObject ghostTriangle;
}

[ExecuteInEditMode]
[System.Serializable]
public class TangramCellManager : MonoBehaviour 
{
	[HideInInspector]
	public string additionalProperties;

	public Transform level;


	public TangramColliders colliders;
	public TangramPrimitives primitives;


	[HideInInspector]
	public GameObject ghostTriangle;
	[HideInInspector]
	public GameObject ghostRectangle;

	[HideInInspector]
	public GameObject triangle;
	[HideInInspector]
	public GameObject rectangle;

	/// <summary>
	/// True after SetCombinationNumber with a code above 0; a code of 0 or below clears it.
	/// </summary>
	[HideInInspector]
	public bool filled;


	private TangramStageEditor stageEditor;

	private Vector3 tempVec;


	public virtual void Awake()
	{
		// ExecuteInEditMode runs Awake in the editor as well. This guard keeps pieces from being
		// spawned there, so the piece fields stay unset outside play mode, and every other method
		// needs this to have run.
		if(Application.isPlaying)
		{
			if(!stageEditor)
			{
				stageEditor = GameObject.FindObjectOfType<TangramStageEditor>();
			}


			// Create instances:
			triangle 	= Instantiate(primitives.triangle, transform.position, primitives.triangle.transform.rotation);
			rectangle 	= Instantiate(primitives.rectangle, transform.position, primitives.rectangle.transform.rotation);
			ghostTriangle = Instantiate(primitives.ghostTriangle, transform.position, primitives.ghostTriangle.transform.rotation);
			ghostRectangle = Instantiate(primitives.ghostRectangle, transform.position, primitives.ghostRectangle.transform.rotation);


			// Parenting:
			triangle.transform.parent			= level;
			rectangle.transform.parent			= level;

			// Ghost pieces go under the stage editor's instancesParent when there is one, and
			// otherwise stay at the scene root.
			if(stageEditor && stageEditor.instancesParent)
			{
				ghostTriangle.transform.parent 		= stageEditor.instancesParent.transform;
				ghostRectangle.transform.parent 	= stageEditor.instancesParent.transform;
			}


			// Naming:
			triangle.name 		= triangle.name + "_" + gameObject.name;
			rectangle.name 		= rectangle.name + "_" + gameObject.name;


			// Show off:
			triangle.GetComponent<Renderer>().enabled 	= false;
			rectangle.GetComponent<Renderer>().enabled 	= false;

			ghostTriangle.GetComponent<Renderer>().enabled = false;
			ghostRectangle.GetComponent<Renderer>().enabled = false;
		}
	}

	public virtual int GetCombinationNumber()
	{
		// The rectangle takes precedence. A triangle Y angle of 270 gives round(3) % 4 + 1 = 4,
		// and 0 or 360 both give 1.
		if(rectangle.GetComponent<Renderer>().enabled)
		{
			return 5;
		}
		else
		{
			if(triangle.GetComponent<Renderer>().enabled)
			{
				return (Mathf.RoundToInt(triangle.transform.eulerAngles.y / 90) % 4) + 1;
			}
			else
			{
				return 0;
			}
		}
	}

	public virtual void SetCombinationNumber(int number)
	{
		filled = true;


		if(number == 5)
		{
			rectangle.GetComponent<Renderer>().enabled 	= true;

			triangle.GetComponent<Renderer>().enabled 	= false;
		}
		else
		{
			if(number > 0)
			{
				rectangle.GetComponent<Renderer>().enabled 	= false;

				triangle.GetComponent<Renderer>().enabled 	= true;
				tempVec = triangle.transform.eulerAngles; 
				// Inverse of GetCombinationNumber: code 3 sets Y to 180, which reads back as 3.
				tempVec.y = (number - 1) * 90;
				triangle.transform.eulerAngles = tempVec;
			}
			else
			{
				filled = false;

				rectangle.GetComponent<Renderer>().enabled 	= false;

				triangle.GetComponent<Renderer>().enabled 	= false;
			}
		}
	}

	public virtual void ResetGhostNumber()
	{
		ghostRectangle.GetComponent<Renderer>().enabled = false;
		ghostTriangle.GetComponent<Renderer>().enabled = false;
	}

	public virtual void SetGhostNumber(int number)
	{
		if(number == 5)
		{
			ghostRectangle.GetComponent<Renderer>().enabled = true;
			ghostTriangle.GetComponent<Renderer>().enabled = false;
		}
		else
		{
			if(number > 0)
			{
				ghostRectangle.GetComponent<Renderer>().enabled = false;

				ghostTriangle.GetComponent<Renderer>().enabled = true;
				tempVec = ghostTriangle.transform.eulerAngles; 
				tempVec.y = (number - 1) * 90;
				ghostTriangle.transform.eulerAngles = tempVec;
			}
			else
			{
				ghostRectangle.GetComponent<Renderer>().enabled = false;
				ghostTriangle.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public virtual void SetLayer(int layer)
	{
		// Only the solid pieces change layer; the ghosts keep theirs.
		rectangle.gameObject.layer = layer;
		triangle.gameObject.layer = layer;
	}
}
