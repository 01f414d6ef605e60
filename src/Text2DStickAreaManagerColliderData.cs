/*
 * Keeps twelve invisible box colliders laid out in the pixel-sized space of the
 * Text2DStickAreaManager's colliderParent. Four edge colliders border the screen, with the top and
 * bottom ones sized from kScreen.rect. Eight corner and center colliders are sized to the
 * manager's rectData rectangles. As a plain serializable class it relies on its owner to call
 * SetText2DStickAreaManager first and then Update, which recreates any missing collider through
 * UpdateReferences and CreateCollider before placing all of them; a collider whose rectangle has
 * no area is disabled rather than destroyed.
 */
using System;
using UnityEngine;

[Serializable()]
public class Text2DStickAreaManagerColliderData
{
    public Collider leftCollider;
    public Collider rightCollider;
    public Collider topCollider;
    public Collider bottomCollider;
    public Collider leftTopCornerCollider;
    public Collider rightTopCornerCollider;
    public Collider leftBottomCornerCollider;
    public Collider rightBottomCornerCollider;
    public Collider leftCenterCollider;
    public Collider rightCenterCollider;
    public Collider topCenterCollider;
    public Collider bottomCenterCollider;

    /// <summary>
    /// Depth and edge-wall thickness; Update resets it to twice gapSize, 40 by default, before any
    /// layout.
    /// </summary>
    float colliderSize = 2;
    /// <summary>
    /// Offset by which each corner and center collider is pushed half a gap along its direction
    /// signs.
    /// </summary>
    int gapSize = 20;

    Text2DStickAreaManager text2DStickAreaManager;

    /// <summary>
    /// Scratch vectors reused by every layout step; each step reads the transform's current value
    /// and then overwrites all three components.
    /// </summary>
    Vector3 tempPos = new Vector3();
    Vector3 tempScl = new Vector3();

    /// <summary>
    /// Must be called before Update, since Update reads this manager's rectData and
    /// UpdateReferences creates nothing without it.
    /// </summary>
    public virtual void SetText2DStickAreaManager(Text2DStickAreaManager _text2DStickAreaManager)
    {
        text2DStickAreaManager = _text2DStickAreaManager;
    }

    public virtual void Update()
    {
        // Runs every frame, so any collider that was destroyed, which Unity compares equal to
        // null, is rebuilt before layout.
        UpdateReferences();

        colliderSize = (gapSize) * 2;

        if (leftCollider != null)
        {
            // The left wall is centered on x 0, so half of its width lies outside the screen, and
            // it spans the full screen height.
            tempScl = leftCollider.transform.localScale;
            tempScl.x = colliderSize;
            tempScl.y = Screen.height;
            tempScl.z = colliderSize;
            leftCollider.transform.localScale = tempScl;
            tempPos = leftCollider.transform.localPosition;
            tempPos.x = 0;
            tempPos.y = Screen.height * 0.5f;
            tempPos.z = 0;
            leftCollider.transform.localPosition = tempPos;
        }

        if (rightCollider != null)
        {
            tempScl = rightCollider.transform.localScale;
            tempScl.x = colliderSize;
            tempScl.y = Screen.height;
            tempScl.z = colliderSize;
            rightCollider.transform.localScale = tempScl;
            tempPos = rightCollider.transform.localPosition;
            // Mirrors the left wall at x Screen.width, so half of it lies beyond the right edge.
            tempPos.x = Screen.width;
            tempPos.y = Screen.height * 0.5f;
            tempPos.z = 0;
            rightCollider.transform.localPosition = tempPos;
        }

        if (topCollider != null)
        {
            tempScl = topCollider.transform.localScale;
            tempScl.x = Screen.width;
            // Centered on y 0 with twice kScreen.rect.top as its height, the top wall covers from
            // y 0 to kScreen.rect.top on the screen side.
            tempScl.y = kScreen.rect.top * 2;
            tempScl.z = 1;
            topCollider.transform.localScale = tempScl;
            tempPos = topCollider.transform.localPosition;
            tempPos.x = Screen.width * 0.5f;
            tempPos.y = 0;
            tempPos.z = 0;
            topCollider.transform.localPosition = tempPos;
        }

        if (bottomCollider != null)
        {
            tempScl = bottomCollider.transform.localScale;
            tempScl.x = Screen.width;
            // Centered on y Screen.height with twice the distance to kScreen.rect.bottom, this
            // wall reaches up to kScreen.rect.bottom; for example, height 1080 and bottom 1000
            // give a height of 160 spanning 1000 to 1160.
            tempScl.y = (Screen.height - kScreen.rect.bottom) * 2;
            tempScl.z = 1;
            bottomCollider.transform.localScale = tempScl;
            tempPos = bottomCollider.transform.localPosition;
            tempPos.x = Screen.width * 0.5f;
            tempPos.y = Screen.height;
            tempPos.z = 0;
            bottomCollider.transform.localPosition = tempPos;
        }

        // The direction signs choose which way the half-gap offset goes; 0 leaves that axis
        // centered on its rectangle.
        SetCollider(leftTopCornerCollider, text2DStickAreaManager.rectData.leftTopRect, 1, 1);
        SetCollider(rightTopCornerCollider, text2DStickAreaManager.rectData.rightTopRect, -1, 1);
        SetCollider(leftBottomCornerCollider, text2DStickAreaManager.rectData.leftBottomRect, 1, -1);
        SetCollider(rightBottomCornerCollider, text2DStickAreaManager.rectData.rightBottomRect, -1, -1);
        SetCollider(leftCenterCollider, text2DStickAreaManager.rectData.leftRect, 1, 0);
        SetCollider(rightCenterCollider, text2DStickAreaManager.rectData.rightRect, -1, 0);
        SetCollider(topCenterCollider, text2DStickAreaManager.rectData.topRect, 0, 1);
        SetCollider(bottomCenterCollider, text2DStickAreaManager.rectData.bottomRect, 0, -1);
    }

    public virtual void SetCollider(Collider collider, Rect rect, int directionX, int directionY)
    {
        if (collider != null)
        {
            // A rectangle with zero or negative width or height disables the collider instead of
            // giving it an empty or inverted box.
            if (rect.width > 0 && rect.height > 0)
            {
                collider.enabled = true;
                tempScl = collider.transform.localScale;
                tempScl.x = rect.width;
                tempScl.y = rect.height;
                tempScl.z = colliderSize;
                collider.transform.localScale = tempScl;
                tempPos = collider.transform.localPosition;
                // For example, rect (0, 0, 100, 50) with directions (1, 1) and gapSize 20 gives
                // the center (50 + 10, 25 + 10) = (60, 35).
                tempPos.x = rect.x + (rect.width * 0.5f) + ((gapSize * 0.5f) * directionX);
                tempPos.y = rect.y + (rect.height * 0.5f) + ((gapSize * 0.5f) * directionY);
                tempPos.z = 0;
                collider.transform.localPosition = tempPos;
            }
            else
            {
                collider.enabled = false;
            }
        }
    }

    public virtual void UpdateReferences()
    {
        if (text2DStickAreaManager != null)
        {
            // Each missing collider is created under colliderParent and kept in its field, so
            // later calls only fill gaps.
            if (leftCollider == null) { leftCollider = CreateCollider("leftCollider", text2DStickAreaManager.colliderParent); }
            if (rightCollider == null) { rightCollider = CreateCollider("rightCollider", text2DStickAreaManager.colliderParent); }
            if (topCollider == null) { topCollider = CreateCollider("topCollider", text2DStickAreaManager.colliderParent); }
            if (bottomCollider == null) { bottomCollider = CreateCollider("bottomCollider", text2DStickAreaManager.colliderParent); }

            if (leftTopCornerCollider == null) { leftTopCornerCollider = CreateCollider("leftTopCornerCollider", text2DStickAreaManager.colliderParent); }
            if (rightTopCornerCollider == null) { rightTopCornerCollider = CreateCollider("rightTopCornerCollider", text2DStickAreaManager.colliderParent); }
            if (leftBottomCornerCollider == null) { leftBottomCornerCollider = CreateCollider("leftBottomCornerCollider", text2DStickAreaManager.colliderParent); }
            if (rightBottomCornerCollider == null) { rightBottomCornerCollider = CreateCollider("rightBottomCornerCollider", text2DStickAreaManager.colliderParent); }

            if (leftCenterCollider == null) { leftCenterCollider = CreateCollider("leftCenterCollider", text2DStickAreaManager.colliderParent); }
            if (rightCenterCollider == null) { rightCenterCollider = CreateCollider("rightCenterCollider", text2DStickAreaManager.colliderParent); }
            if (topCenterCollider == null) { topCenterCollider = CreateCollider("topCenterCollider", text2DStickAreaManager.colliderParent); }
            if (bottomCenterCollider == null) { bottomCenterCollider = CreateCollider("bottomCenterCollider", text2DStickAreaManager.colliderParent); }
        }
    }

    public virtual Collider CreateCollider(string name, Transform parent)
    {
        // A cube primitive carries both a BoxCollider and a Renderer, so one call supplies the
        // collider and the renderer to hide.
        BoxCollider collider = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<BoxCollider>();
        collider.gameObject.name = name;
        collider.transform.SetParent(parent);
        // SetParent keeps the world pose by default, which can alter the local scale; resetting it
        // to one lets the layout code set sizes directly in parent units.
        collider.transform.localScale = new Vector3(1, 1, 1);
        collider.gameObject.GetComponent<Renderer>().enabled = false;

        return collider;
    }
}
