/*
 * Shows one picture per quiz question on a plane that slides in and out with animation clips.
 * Loading a question starts LoadImage, which fills imageSettings.image from internal files or by
 * download. At the same time, DoAnimate queues the move clips and sets changeImage when the plane
 * heads down. Update waits until that flag is set and a texture is present, then puts the texture
 * on the plane and fits it to imagePlaneMax. The title is hidden while a question is open and
 * shown once it is answered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LogicSingleImageSettings
{
	/// <summary>
	/// Prefixed to each question's file name before the data source turns it into a URL.
	/// </summary>
	public string imagesFolder = "images/quiz/";

	public kText3D imageTitle;
	public GameObject imagePlane;
	public GameObject imagePlaneBg;
	public GameObject imagePlaneMax;
	/// <summary>
	/// Added to both the width and the height of the picture plane to size the background behind
	/// it.
	/// </summary>
	public float borderSize = 0.5f;
	public Animation imagePlaneMove;
	public AnimationClip imagePlaneMoveReset;
	public AnimationClip imagePlaneMoveUp;
	public AnimationClip imagePlaneMoveDown;

	public Texture2D image;
}

[System.Serializable]
public class LogicSingleImageQuiz : LogicQuiz
{
	public LogicSingleImageSettings imageSettings = new LogicSingleImageSettings();
	
	private bool changeImage;
	/// <summary>
	/// 0 means no load started, 1 loading, 2 loaded and 3 download failed. LoadImage only begins
	/// when this is 0.
	/// </summary>
	private int imageLoadState = 0;
	private Vector3 tempPos;
	
	public virtual IEnumerator DoAnimate(Animation anim, AnimationClip clip)
	{
		if (anim.isPlaying)
		{
			// Waits out the rest of the clip already playing, so the next clip starts after it
			// ends.
			yield return new WaitForSeconds(anim[anim.clip.name].length - anim[anim.clip.name].time);
		}

		if (anim.clip == imageSettings.imagePlaneMoveReset || anim.clip == imageSettings.imagePlaneMoveUp)
		{
			if (clip == imageSettings.imagePlaneMoveDown)
				changeImage = true;
		}
		
		// Because && binds tighter than ||, a clip plays in three cases: moving from reset or up
		// to down, moving from down to up, or any time the target is the reset clip. Other
		// requests are dropped.
		if 	(((anim.clip == imageSettings.imagePlaneMoveReset || anim.clip == imageSettings.imagePlaneMoveUp) && clip == imageSettings.imagePlaneMoveDown) ||
			(anim.clip == imageSettings.imagePlaneMoveDown && clip == imageSettings.imagePlaneMoveUp || clip == imageSettings.imagePlaneMoveReset))
		{
			anim.clip = clip;

			// Test mode runs the clips ten times faster.
			if (logicControl.testMode)
				anim[anim.clip.name].speed = 10.0f;
			else
				anim[anim.clip.name].speed = 1.0f;

			anim.Play();
		}
	}

	public override void DoBreakLogic()
	{
		base.DoBreakLogic();
		ResetWindows();
		
		StartCoroutine(DoAnimate(imageSettings.imagePlaneMove, imageSettings.imagePlaneMoveUp));
	
	}
	
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);

		if (imageSettings.imageTitle)
			imageSettings.imageTitle.visible = false;
	
		StartCoroutine(DoAnimate(imageSettings.imagePlaneMove, imageSettings.imagePlaneMoveDown));

	}
	
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
		
		if (needReset)
		{

			StartCoroutine(DoAnimate(imageSettings.imagePlaneMove, imageSettings.imagePlaneMoveReset));
			
		
			
			
		}else
		{

			StartCoroutine(DoAnimate(imageSettings.imagePlaneMove, imageSettings.imagePlaneMoveUp));
			
		
		}
	}
	
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
		
		if (imageSettings.imageTitle)
			imageSettings.imageTitle.visible = false;
		
		StartCoroutine(DoAnimate(imageSettings.imagePlaneMove, imageSettings.imagePlaneMoveDown));

	}
	
	public override void DoRight()
	{
		base.DoRight();

		if (imageSettings.imageTitle)
			imageSettings.imageTitle.visible = true;
	}
	
	public override void DoWrong()
	{
		base.DoWrong();

		if (imageSettings.imageTitle)
			imageSettings.imageTitle.visible = true;
	}
	
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
		
		if (currentNode != null)
		{
			// Clearing the state and texture lets LoadImage run for this question and stops Update
			// from showing the previous picture.
			imageLoadState = 0;
			imageSettings.image = null;
		
			StartCoroutine(LoadImage(k.dataSource.GetFileUrl(imageSettings.imagesFolder + currentNode.attributes["nolang_kep"])));
			
			if (imageSettings.imageTitle)
			{
				imageSettings.imageTitle.visible = false;
				imageSettings.imageTitle.SetText(currentNode.attributes["cim"]);
			}
		
			DoShowQuestion();
		}
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
		
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
	}
	
	public override void Update()
	{
		base.Update();
		
		if (changeImage && imageSettings.image)
		{
			imageSettings.imagePlane.GetComponent<Renderer>().material.mainTexture = imageSettings.image;
			tempPos = imageSettings.imagePlane.transform.localScale;
			
			// Fits the picture inside imagePlaneMax and keeps its aspect ratio. For an 800x400
			// image in a 4x3 box, 200 pixels per unit across beats about 133 down, so the width
			// becomes 4 and the height 400/800*4 = 2.
			if ((imageSettings.image.width+0f)/imageSettings.imagePlaneMax.transform.localScale.x > (imageSettings.image.height+0f)/imageSettings.imagePlaneMax.transform.localScale.y)
			{
				tempPos.x = imageSettings.imagePlaneMax.transform.localScale.x;
				tempPos.y = (imageSettings.image.height+0f)/imageSettings.image.width * imageSettings.imagePlaneMax.transform.localScale.x;
			}else
			{
				tempPos.y = imageSettings.imagePlaneMax.transform.localScale.y;
				tempPos.x = (imageSettings.image.width+0f)/imageSettings.image.height * imageSettings.imagePlaneMax.transform.localScale.y;
			}
			
			imageSettings.imagePlane.transform.localScale = tempPos;
			imageSettings.imagePlaneBg.transform.localScale = imageSettings.imagePlane.transform.localScale + new Vector3(1f,1f,0f)*imageSettings.borderSize;
			
			imageSettings.imagePlaneBg.GetComponent<Renderer>().enabled = true;
			imageSettings.imagePlane.GetComponent<Renderer>().enabled = true;
			
			if (imageSettings.imageTitle)
			{
				// Gives the title the reciprocal of the plane's scale on each axis, for example
				// 0.25 and 0.5 for a 4x2 plane.
				imageSettings.imageTitle.transform.localScale = new Vector3(1f/imageSettings.imagePlane.transform.localScale.x, 1f/imageSettings.imagePlane.transform.localScale.y, 1f/imageSettings.imagePlane.transform.localScale.z);
			}
			
			// Cleared so the texture and sizes are applied only once per move down.
			changeImage = false;
		}
	}
	
	public virtual IEnumerator LoadImage(string imageURL)
	{
		if (imageLoadState == 0 && imageURL.Trim() != "")
		{
			imageLoadState = 1;
			
			if (k.dataSource.accessMode == DataAccessMode.Internal)
			{
				// Keeps only the file name, without folders or extension, because internal images
				// are looked up by that name: images/quiz/cat.png becomes cat.
				string imageName = imageURL.Split("/"[0])[imageURL.Split("/"[0]).Length-1].Split("."[0])[0];
				
				imageSettings.image = k.dataSource.internalFiles.GetImage(imageName);
			}else if(k.dataSource.accessMode == DataAccessMode.External)
			{
				DownloadStruct dwStruct = k.downloadManager.CreateDownload(imageURL);
				
				yield return StartCoroutine(dwStruct.WaitForDownload());
				
				if (!string.IsNullOrEmpty(dwStruct.error))
					Debug.Log(dwStruct.error);
				
				if (dwStruct.isDone)
				{
					imageSettings.image = dwStruct.texture;
					
					// When the downloaded texture is exactly 8 pixels wide, the URL is logged and
					// the texture is taken again through GetTexture().
					if (imageSettings.image.width == 8)
					{
						Debug.Log("? - "+imageURL);
						imageSettings.image = new Texture2D(0, 0, TextureFormat.RGB24, false);
						imageSettings.image = dwStruct.GetTexture();
					}
					
					imageLoadState = 2;
				}else
				{
					imageLoadState = 3;
					Debug.LogWarning("Image load error: "+imageURL);
				}
				
				
				dwStruct = null;
			}
		}
	}
	
	public virtual void ResetImage()
	{
		imageSettings.imagePlane.GetComponent<Renderer>().enabled = false;
		imageSettings.imagePlaneBg.GetComponent<Renderer>().enabled = false;
		// imagePlaneMax is hidden as well, since Update only reads its scale as the fitting box.
		imageSettings.imagePlaneMax.GetComponent<Renderer>().enabled = false;
		if (imageSettings.imageTitle)
			imageSettings.imageTitle.visible = false;
		imageSettings.image = null;
		if (imageSettings.imageTitle)
			imageSettings.imageTitle.SetText("");
	}
	
	public override void ResetLogic()
	{
		base.ResetLogic();
		
		ResetImage();
	}
	
	public override void ResetData()
	{
		base.ResetData();
	}
	
	public override void ResetWindows()
	{
		base.ResetWindows();
	}
	
	public override void ResetWindowQuiz()
	{
		base.ResetWindowQuiz();
	}
}
