using UnityEngine;
using Xunit;

/// <summary>
/// Anaglyph 3D: the settings' anaglyph switch puts two eye cameras on the current camera, aimed at its focal
/// point, which follow it through camera changes and are removed when it is switched off.
/// </summary>
public class AnaglyphTests : PlayerWorld
{
    ServiceScene scene;
    kCameraOrbit a;
    kCameraOrbit b;

    void NewScene()
    {
        scene = new ServiceScene();
        GameObject target = scene.Object("Target", Vector3.zero);
        a = scene.Camera<kCameraOrbit>("A", new Vector3(0, 0, -12), target.transform);
        b = scene.Camera<kCameraOrbit>("B", new Vector3(9, 0, 0), target.transform);
    }

    [Fact]
    public void SwitchingAnaglyphOnPutsTwoEyeCamerasOnTheCurrentCameraAndOffRemovesThem()
    {
        NewScene();
        scene.Start();

        k.control.SetAnaglyph(true);
        Frames(2);

        Assert.True(k.anaglyph.IsActivated());
        Assert.Same(a, k.anaglyph.GetReferenceCamera());
        Camera left = k.anaglyph.GetLeftCamera();
        Camera right = k.anaglyph.GetRightCamera();
        Assert.False(a.GetCameraComponent().enabled);
        // The eyes sit on either side of the camera, 12 / 30 apart from it, and look at its target 12 ahead.
        Assert.Equal(0f, Vector3.Distance(new Vector3(-0.4f, 0, -12), left.transform.position), 3);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0.4f, 0, -12), right.transform.position), 3);
        Assert.True(Vector3.Angle(left.transform.forward, -left.transform.position) < 0.1f);
        Assert.True(Vector3.Angle(right.transform.forward, -right.transform.position) < 0.1f);

        k.control.SetAnaglyph(false);
        Frames(2);

        Assert.False(k.anaglyph.IsActivated());
        Assert.Null(GameObject.Find("leftCamera"));
        Assert.Null(GameObject.Find("rightCamera"));
        Assert.True(a.GetCameraComponent().enabled);
    }

    [Fact]
    public void TheEyeCamerasFollowTheCameraThroughACameraChange()
    {
        NewScene();
        scene.Start();
        k.control.SetAnaglyph(true);
        Frames(2);

        k.cameraManager.Switch("B", FadingMethod.SolidColor);
        Assert.True(ServiceScene.Until(() => k.cameraManager.GetCurrentTransition() == null));

        Assert.Same(b, k.anaglyph.GetReferenceCamera());
        Assert.False(b.GetCameraComponent().enabled);
        Assert.Equal(0f, Vector3.Distance(new Vector3(9, 0, -0.3f), k.anaglyph.GetLeftCamera().transform.position), 3);
        Assert.Equal(0f, Vector3.Distance(new Vector3(9, 0, 0.3f), k.anaglyph.GetRightCamera().transform.position), 3);
    }

    [Theory]
    // The eyes are kept apart by the focal distance over the minimum interaxial scale ...
    [InlineData(true, 0f, 0.4f)]
    // ... the camera's own scale, when it has one ...
    [InlineData(true, 60f, 0.2f)]
    // ... or by the camera's own eye distance.
    [InlineData(false, 0f, 0.035f)]
    public void TheEyeDistanceFollowsTheFocalDistance(bool fixInteraxialDistance, float cameraScale, float eyeDistance)
    {
        NewScene();
        a.anaglyphSettings.minimumInteraxialScale = cameraScale;
        scene.Component<kAnaglyph>().fixInteraxialDistance = fixInteraxialDistance;
        scene.Start();

        k.control.SetAnaglyph(true);
        Frames(2);

        Assert.Equal(eyeDistance, a.anaglyphSettings.eyeDistance, 4);
        Assert.Equal(12f, a.anaglyphSettings.focalPointDistance, 4);
        Assert.Equal(2 * eyeDistance, Vector3.Distance(k.anaglyph.GetLeftCamera().transform.position, k.anaglyph.GetRightCamera().transform.position), 4);
    }
}
