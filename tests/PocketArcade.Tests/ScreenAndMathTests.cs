/*
 * Checks how the screen fitters size the camera or canvas for given Screen sizes, and checks the
 * curve, unclamped lerp and tolerant comparison helpers. OnCamera creates a camera with component
 * T and runs the optional setup inside the build callback, so the fields are set while the object
 * is built.
 */
using Bribedex;
using Bribedex.Math;
using Bribedex.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    public class ScreenAndMathTests : EngineTest
    {
        static T OnCamera<T>(System.Action<T> setup = null) where T : Component
        {
            return Engine.Build(() =>
            {
                var camera = new GameObject("Camera");
                camera.AddComponent<Camera>();
                T fitter = camera.AddComponent<T>();
                setup?.Invoke(fitter);
                return fitter;
            });
        }

        [Fact]
        public void AspectFitSizesTheCameraAndPlacesTheReferencePoints()
        {
            Screen.width = 1080; Screen.height = 2400;
            AspectFit fit = OnCamera<AspectFit>(f => { f.targetAspect = 0.5625f; f.unitHeight = 10f; });
            // At 1080x2400, the target aspect 0.5625 times 10 units gives 5.625 units of width;
            // 1080 / 5.625 = 192 pixels per unit, and 2400 / 192 / 2 = 6.25 for the orthographic
            // size.
            Assert.Equal(192f, fit.PixelsPerUnit, 3);
            Assert.Equal(6.25f, fit.GetComponent<Camera>().orthographicSize, 3);
            // The corners sit at half the width, 2.8125, and half the unit height, 5.
            Assert.Equal(new Vector3(-2.8125f, 5f, 0f), fit.TopLeft);
            Assert.Equal(new Vector3(2.8125f, -5f, 0f), fit.BottomRight);
            Assert.Equal(new Vector3(0f, -5f, 0f), fit.BottomCenter);

            // At 1440x1920 the screen is wider than the target, so the height governs: 1920 / 10 =
            // 192 pixels per unit and an orthographic size of 5, while the aspect width stays at
            // 5.625.
            Screen.width = 1440; Screen.height = 1920;
            fit.FitToAspectRatio();
            Assert.Equal(5f, fit.GetComponent<Camera>().orthographicSize, 3);
            Assert.Equal(192f, fit.PixelsPerUnit, 3);
            Assert.Equal(5.625f, fit.AspectWidthInUnits, 3);
        }

        /// <summary>
        /// The expected widths are 1136 for ratios 0.5625 and 0.625, 960 for 0.667, and 1024 for
        /// 0.75.
        /// </summary>
        [Theory]
        [InlineData(1080, 1920, 1136f)]
        [InlineData(768, 1024, 1024f)]
        [InlineData(640, 960, 960f)]
        [InlineData(1200, 1920, 1136f)]
        public void CanvasScalerFitterPicksTheReferenceWidthForTheScreensRatio(int width, int height, float expected)
        {
            Screen.width = width; Screen.height = height;
            CanvasScalerFitter fitter = Engine.Build(() => { var canvas = new GameObject("Canvas"); canvas.AddComponent<CanvasScaler>(); return canvas.AddComponent<CanvasScalerFitter>(); });
            Assert.Equal(expected, fitter.GetComponent<CanvasScaler>().referenceResolution.x);
        }

        [Fact]
        public void PixelFitUsesTheWideSizeOnlyForWideScreens()
        {
            Screen.width = 1920; Screen.height = 1080;
            // A landscape screen is expected to get size 2.5, and a portrait screen size 3.
            Assert.Equal(2.5f, OnCamera<PixelFit>().GetComponent<Camera>().orthographicSize);
            Screen.width = 1080; Screen.height = 1920;
            PixelFit tall = OnCamera<PixelFit>();
            Assert.Equal(3f, tall.GetComponent<Camera>().orthographicSize);
        }

        [Fact]
        public void CurvesAndLerpsComputeTheirPoints()
        {
            // At t = 0.5 the quadratic weights are 0.25, 0.5 and 0.25, so control points 0, 1, 0
            // give 0.5.
            Assert.Equal(0.5f, Bezier.QuadBezier(0f, 1f, 0f, 0.5f));
            Assert.Equal(new Vector2(1f, 0.5f), Bezier.QuadBezier(new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(2f, 0f), 0.5f));
            Assert.Equal(new Vector3(2f, 0f, 0f), Bezier.CubicBezier(Vector3.zero, Vector3.up, Vector3.up, new Vector3(2f, 0f, 0f), 1f));
            // The cubic weights at t = 0.5 are 0.125, 0.375, 0.375 and 0.125, so 0, 1, 1, 0 gives
            // 0.75.
            Assert.Equal(0.75f, Bezier.CubicBezier(0f, 1f, 1f, 0f, 0.5f));
            Assert.Equal(0.5f, Bezier.CubicBezier(new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), 0.5f).x, 4);
            // Unclamped lerp extrapolates: 10 + (20 - 10) * 2 = 30, and t = -1 goes back past the
            // start.
            Assert.Equal(30f, Math.UnclampedLerp(10f, 20f, 2f));
            Assert.Equal(new Vector3(-1f, 0f, 0f), Math.UnclampedLerp(Vector3.zero, Vector3.right, -1f));
            // 0.1f + 0.2f is not exactly 0.3f in floating point; the tolerant comparison treats
            // the two as equal.
            Assert.True(Comparison.TolerantEquals(0.1f + 0.2f, 0.3f));
            Assert.True(Comparison.TolerantGreaterThanOrEquals(1f, 1.0000001f));
            Assert.False(Comparison.TolerantLesserThanOrEquals(1.1f, 1f));
        }
    }
}
