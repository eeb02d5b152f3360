/*
 * Tests of the UI effect components, each run frame by frame through Engine. Every test builds its
 * objects, advances time with Frames or Engine.Step, and then checks what the component left on
 * the transform, CanvasGroup, blur or text. Most tests end by asserting that Engine.errors is
 * empty, so an exception inside an effect also fails the test. The Engine is shut down both when
 * the class is constructed and when it is disposed, so objects and errors from one test do not
 * reach the next.
 */
using System.Collections;
using System.Collections.Generic;
using Com.SelteTro.Loaded8s;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class UIEffectsTests : System.IDisposable
{
    public UIEffectsTests() { Engine.Shutdown(); }

    public void Dispose() { Engine.Shutdown(); }

    /// <summary>
    /// Advances the engine by count frames; a count of zero or less advances nothing.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    /// <summary>
    /// Builds a GameObject with a RectTransform, adds the given components, and steps one frame
    /// before returning, so the components have already had a frame when the test starts using
    /// them.
    /// </summary>
    static GameObject Panel(params System.Type[] components)
    {
        var go = new GameObject("Panel", typeof(RectTransform));
        foreach (System.Type type in components) go.AddComponent(type);
        Engine.Step();
        return go;
    }

    /// <summary>
    /// Test behaviour whose coroutine first waits on a semaphore request and then never ends on its
    /// own, so it can only finish by being replaced or killed.
    /// </summary>
    class Looper : AdvancedBehaviour
    {
        public readonly List<string> log = new List<string>();

        /// <summary>
        /// After the request is granted, appends name to log once per frame, or once per pause
        /// seconds when pause is positive.
        /// </summary>
        public IEnumerator Loop(BaseAquire request, string name, float pause = 0f)
        {
            yield return request;
            while (true)
            {
                log.Add(name);
                yield return pause > 0f ? new WaitForSeconds(pause) : null;
            }
        }
    }

    [Fact]
    public void ANewerDriveThroughRunReplacesTheRunningOneAndAFirewallRunGivesWay()
    {
        var looper = Panel(typeof(Looper)).GetComponent<Looper>();
        var ended = new List<string>();
        // "a" is the only drive-through run, so it is granted at once and logs for three frames.
        looper.StartCoroutine(looper.Loop(new AquireDriveThroughSemaphore(), "a")).Then(() => ended.Add("a"));
        Frames(3);
        // The newer drive-through run "b" replaces "a", which ends through its Then callback; "b"
        // keeps running and is never killed.
        looper.StartCoroutine(looper.Loop(new AquireDriveThroughSemaphore(), "b")).OnKilled(() => ended.Add("b"));
        Frames(4);
        Assert.Equal(new[] { "a" }, ended);
        looper.log.Clear();
        // A firewall request while "b" holds the semaphore is refused: "c" is killed and never
        // logs, and "b" logs once in each of the four frames.
        looper.StartCoroutine(looper.Loop(new AquireFirewallSemaphore(), "c")).OnKilled(() => ended.Add("c"));
        Frames(4);
        Assert.Equal(new[] { "a", "c" }, ended);
        Assert.Equal(new[] { "b", "b", "b", "b" }, looper.log);

        // A holder waiting a second between its steps still holds its semaphore.
        looper.StartCoroutine(looper.Loop(new AquireFirewallSemaphore("slow"), "d", 1f));
        // The pair uses the name "slow", and "d" is granted first, so "e" is the one refused even
        // though "d" spends its frames inside a one-second wait.
        Frames(2);
        looper.StartCoroutine(looper.Loop(new AquireFirewallSemaphore("slow"), "e")).OnKilled(() => ended.Add("e"));
        Frames(4);
        Assert.Equal(new[] { "a", "c", "e" }, ended);
        Assert.DoesNotContain("e", looper.log);
    }

    [Fact]
    public void DisappearingElementFadesOutAndBackIn()
    {
        GameObject go = Panel(typeof(CanvasGroup), typeof(DisappearingUIElement));
        var element = go.GetComponent<DisappearingUIElement>();
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        var done = new List<string>();
        // Twelve frames are given for a 0.2-second fade, and the callback must run exactly once.
        element.Disappear(0.2f, () => done.Add("out"));
        Frames(12);
        Assert.Equal(new[] { "out" }, done);
        // A finished fade-out leaves alpha at 0, deactivates the object and stops it from blocking
        // raycasts.
        Assert.Equal(0f, group.alpha);
        Assert.False(go.activeSelf);
        Assert.False(group.blocksRaycasts);

        // Appear must undo every part of the fade-out: alpha, active state, raycast blocking and
        // interactable.
        element.Appear(0.2f, () => done.Add("in"));
        Frames(12);
        Assert.Equal(new[] { "out", "in" }, done);
        Assert.Equal(1f, group.alpha);
        Assert.True(go.activeSelf && group.blocksRaycasts && group.interactable);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SlidingElementStartsHiddenAndSlidesIn()
    {
        // Not built with Panel, because Panel steps a frame, and the hide settings must be in
        // place before the component's first frame.
        var go = new GameObject("Panel", typeof(RectTransform));
        var slider = go.AddComponent<SlidingUIElement>();
        slider.hideOnStart = true;
        slider.hideDirection = RectTransformExtensions.Direction.TOP;
        slider.origPos = new Vector2(10f, 20f);
        var rect = (RectTransform)go.transform;
        Engine.Step();
        // Hidden toward TOP keeps origPos.x at 10 and moves y to 2000.
        Assert.Equal(new Vector2(10f, 2000f), rect.anchoredPosition);

        bool done = false;
        slider.SlideIn(() => done = true);
        Frames(60);
        Assert.True(done);
        // Sliding in returns the panel exactly to origPos.
        Assert.Equal(new Vector2(10f, 20f), rect.anchoredPosition);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ScalingElementScalesAroundItsPivot()
    {
        GameObject go = Panel(typeof(ScalingUIElement));
        go.GetComponent<ScalingUIElement>().ScaleFromTop(2f);
        Frames(150);
        // Scaling from the top moves the pivot to the top centre, (0.5, 1), and scales x and y to
        // 2 while z stays at 1.
        Assert.Equal(new Vector2(0.5f, 1f), ((RectTransform)go.transform).pivot);
        Assert.Equal(new Vector3(2f, 2f, 1f), go.transform.localScale);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void PulsingElementSwellsAndShrinksThenStopsAtItsSize()
    {
        var pulser = Panel(typeof(PulsingUIElement)).GetComponent<PulsingUIElement>();
        pulser.deltaMax = 0.25f;
        pulser.speed = Mathf.PI / (30f * Engine.FrameTime); // a swell and a shrink each 60 frames
        // With this speed the pulse moves by π/30 each frame, so 30 steps take it through π and 60
        // steps through 2π.
        pulser.SetPulse();
        var sizes = new List<float>();
        for (int i = 0; i < 90; i++)
        {
            Engine.Step();
            sizes.Add(pulser.transform.localScale.x);
        }
        // sizes[29] is the scale after the 30th step, the peak of the swell: 1.5 with deltaMax
        // 0.25. sizes[59] is back at 1, and sizes[89] peaks again.
        Assert.Equal(1.5f, sizes[29], 2);
        Assert.Equal(1f, sizes[59], 2);
        Assert.Equal(1.5f, sizes[89], 2);
        // Stopping takes one frame to put the scale back to exactly one.
        pulser.StopPulse();
        Engine.Step();
        Assert.Equal(Vector3.one, pulser.transform.localScale);
    }

    [Fact]
    public void ScrollingSelectorPicksTheNearestTileAndBearsLosingThemAll()
    {
        var carousel = new GameObject("Carousel", typeof(RectTransform));
        // The same object is the ScrollRect, its content and the ScrollingSelector, and it sits
        // inside a carousel parent.
        GameObject content = Panel(typeof(ScrollRect), typeof(ScrollingSelector));
        content.transform.SetParent(carousel.transform, false);
        content.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
        var selector = content.GetComponent<ScrollingSelector>();
        // The event and the join button are assigned before any frame runs, because the selector
        // works with both.
        selector.onSelectedChagned = new ScrollingSelector.ChangedEvent();
        selector.joinButton = new GameObject("Join", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        var tiles = new List<GameObject>();
        foreach (float x in new[] { 300f, 20f })
        {
            var tile = new GameObject("Tile", typeof(RectTransform), typeof(Image));
            tile.transform.SetParent(content.transform, false);
            tile.transform.localPosition = new Vector3(x, 0f, 0f);
            tiles.Add(tile);
        }
        Frames(3);
        // With tiles at x 300 and x 20, the tile at 20 is the nearest and is the one selected.
        Assert.Same(tiles[1].transform, selector.currentlySelected);

        // The tiles go (a list with no teams) and the player drags the empty carousel.
        foreach (GameObject tile in tiles) Object.Destroy(tile);
        Frames(3);
        // Dragging 40 units left with no tiles left must not raise errors.
        content.GetComponent<ScrollRect>().OnDrag(new PointerEventData(null) { delta = new Vector2(-40f, 0f) });
        Frames(3);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void FlippingElementTurnsOverAndBack()
    {
        var flipper = Panel(typeof(FlippingUIElement)).GetComponent<FlippingUIElement>();
        var states = new List<bool>();
        flipper.onFlipStateChanged += states.Add;
        // Passing false turns the element over: flipped becomes true and rotation reaches 180.
        flipper.ChangeRevealAndAnimate(false);
        Frames(15);
        Assert.True(flipper.flipped);
        Assert.Equal(180f, flipper.rotation);
        flipper.ChangeRevealAndAnimate(true);
        Frames(15);
        Assert.Equal(0f, flipper.rotation);
        // The event reports each change once, true for turning over and then false for turning
        // back.
        Assert.Equal(new[] { true, false }, states);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BlurFadersBlurAndUnblurTogether()
    {
        BlurFader.UnblurAll(); // the state all faders follow is static: start from unblurred
        var fader = Panel(typeof(BlurOptimized), typeof(BlurFader)).GetComponent<BlurFader>();
        var blur = fader.GetComponent<BlurOptimized>();
        // The base time is set before BlurAll, so the fade runs over 0.2 seconds within the 12
        // frames.
        fader.baseTime = 0.2f;
        BlurFader.BlurAll();
        Frames(12);
        // Blurred means enabled, three iterations, a blur size of 14/3 and forceRenderEveryFrame
        // off.
        Assert.True(blur.enabled);
        Assert.False(blur.forceRenderEveryFrame);
        Assert.Equal(3, blur.blurIterations);
        Assert.Equal(14f / 3f, blur.blurSize, 4);
        // Unblurring over 0.1 seconds ends with the blur disabled and its size at 0.
        BlurFader.UnblurAll(0.1f);
        Frames(8);
        Assert.False(blur.enabled);
        Assert.Equal(0f, blur.blurSize);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void FlowingTextTypesItsTextAndCallsBack()
    {
        var fitter = Panel(typeof(Text), typeof(LineFitter)).GetComponent<LineFitter>();
        Text label = fitter.GetComponent<Text>();
        bool done = false;
        fitter.FlowingText("Deal!", () => done = true);
        Frames(6);
        // After 6 frames the label holds only a prefix of "Deal!" that is 1 to 4 characters long,
        // so the text is still being typed.
        Assert.StartsWith(label.text, "Deal!");
        Assert.InRange(label.text.Length, 1, 4);
        Frames(12);
        // By 18 frames the full text is shown, and the callback has run.
        Assert.Equal("Deal!", label.text);
        Assert.True(done);
        Assert.Empty(Engine.errors);
    }
}
