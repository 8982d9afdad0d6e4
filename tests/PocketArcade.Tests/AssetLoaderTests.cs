/*
 * Drives the Lanretor AssetLoader and its placers against bundles written as zip files into the
 * streaming assets folder under DataRoot. WriteBundle makes a bundle holding a "logo" PNG and a
 * "glow" material entry, and MakeLoader builds a loader inside Engine.Build with an optional
 * suffix override. Each bundle file is named for its bundle, a dot and the suffix the loader will
 * pick, so every test sets the screen size or the override to match the files it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Lanretor.AssetLoader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    public class AssetLoaderTests : EngineTest
    {
        // Writes a stand-in bundle (a zip) to streaming assets: a 4x2 PNG "logo" and a material "glow".
        void WriteBundle(string fileName)
        {
            Application.streamingAssetsPath = Path.Combine(DataRoot, "StreamingAssets");
            Directory.CreateDirectory(Application.streamingAssetsPath);
            // ZipArchiveMode.Create opens the file as new, so writing the same bundle name twice
            // within a test throws.
            using (var zip = ZipFile.Open(Path.Combine(Application.streamingAssetsPath, fileName), ZipArchiveMode.Create))
            {
                // The 4x2 size lets the first test check that the loaded sprite's rect is 4 wide.
                using (Stream s = zip.CreateEntry("logo.png").Open()) { byte[] png = new Texture2D(4, 2).EncodeToPNG(); s.Write(png, 0, png.Length); }
                zip.CreateEntry("glow.mat");
            }
        }

        AssetLoader MakeLoader(string overrideSuffix = "")
        {
            // The override is set inside the build callback because the suffix test reads
            // AssetLoader.Suffix straight after MakeLoader and expects the override to be in
            // effect already.
            return Engine.Build(() => { var l = new GameObject("Loader").AddComponent<AssetLoader>(); l.overrideSuffix = overrideSuffix; return l; });
        }

        [Fact]
        public void LoadsABundleOnceAndAnswersEveryCallerWithItsAssets()
        {
            // The long side is 1920, and the suffix test shows that 1300 already gives @4x, so
            // this loader looks for ui.@4x.
            Screen.width = 1080; Screen.height = 1920;
            WriteBundle("ui.@4x");
            AssetLoader loader = MakeLoader();
            var answered = new List<string>();
            // Two requests for one bundle come before any frame. Neither is answered at once and
            // the bundle is not yet loaded. The single LOAD BUNDLE log afterwards shows the file
            // was read only once for both callers.
            loader.LoadAssetBundle("ui", answered.Add);
            loader.LoadAssetBundle("ui", answered.Add);
            Assert.False(loader.BundleIsLoaded("ui"));
            Assert.True(Engine.RunUntil(() => answered.Count == 2, 1f));
            Engine.Step(3);
            Assert.Single(Engine.Logs.FindAll(l => l == "LOAD BUNDLE: ui"));

            // Assets are matched by name and type together: logo comes back as a Sprite but not as
            // a Material.
            Sprite logo = loader.ObjectForKey<Sprite>("logo", typeof(Sprite));
            Assert.Equal(4, logo.rect.width);
            Assert.NotNull(loader.ObjectForKey<Material>("glow", typeof(Material)));
            Assert.Null(loader.ObjectForKey<Material>("logo", typeof(Material)));
            Assert.True(loader.BundleIsLoaded("ui"));
            Assert.True(loader.AllAssetsValid());

            // A bundle that is already loaded answers at once, without any frame being stepped.
            loader.LoadAssetBundle("ui", answered.Add);
            Assert.Equal(3, answered.Count);
            WriteBundle("fx.@4x"); // the same asset names as "ui"; "none" has no file
            // The request for none is not answered before the one for fx, so the fourth answer
            // carries fx's name.
            loader.LoadAssetBundle("none", answered.Add);
            loader.LoadAssetBundle("fx", answered.Add);
            Assert.True(Engine.RunUntil(() => answered.Count == 4, 1f));
            Assert.Equal("fx", answered[3]);

            // One frame of Purge is enough to drop the assets and the loaded state.
            loader.StartCoroutine(loader.Purge());
            Engine.Step();
            Assert.Null(loader.ObjectForKey<Sprite>("logo", typeof(Sprite)));
            Assert.False(loader.BundleIsLoaded("ui"));
        }

        [Fact]
        public void SuffixComesFromTheOverrideElseFromTheScreensLongSide()
        {
            // 1280x720 gives @2x and 1300x700 gives @4x, so the boundary on the long side lies
            // between 1280 and 1300. Suffix is static, so it is read right after each build.
            Screen.width = 1280; Screen.height = 720;
            MakeLoader();
            Assert.Equal("@2x", AssetLoader.Suffix);
            Engine.Reset();
            Screen.width = 1300; Screen.height = 700;
            MakeLoader();
            Assert.Equal("@4x", AssetLoader.Suffix);
            Engine.Reset();
            // No screen size is set for this case; @1x comes from the override.
            MakeLoader("@1x");
            Assert.Equal("@1x", AssetLoader.Suffix);
        }

        [Fact]
        public void MultipleAssetLocationNamesAnAssetPerKey()
        {
            var location = new MultipleAssetLocation("ui");
            location.AddAsset("title", "logo");
            location.AddAsset("button", "glow");
            Assert.Equal("glow", location.AssetNameForKey("button"));
            // A key that was never added gives null.
            Assert.Null(location.AssetNameForKey("missing"));
        }

        [Fact]
        public void PlacersPutTheBundlesAssetsOnTheirTargetsThenClearThem()
        {
            WriteBundle("ui.@4x");
            MakeLoader("@4x");
            GameObject imageTarget = null, spriteTarget = null, materialTarget = null, particleTarget = null;
            ImageAssetPlacer onStart = null;
            SpriteAssetPlacer sprites = null;
            MaterialAssetPlacer materials = null;
            ParticleAssetPlacer particles = null;
            Engine.Build(() =>
            {
                imageTarget = new GameObject("Image"); imageTarget.AddComponent<Image>();
                spriteTarget = new GameObject("Sprite"); spriteTarget.AddComponent<SpriteRenderer>();
                materialTarget = new GameObject("Mesh"); materialTarget.AddComponent<MeshRenderer>();
                particleTarget = new GameObject("Particles"); particleTarget.AddComponent<ParticleSystemRenderer>();
                onStart = new GameObject("A").AddComponent<ImageAssetPlacer>();
                // Only this placer replaces on start. The others are driven by explicit
                // ReplaceAssets calls, yet its image still shows logo at the end.
                onStart.replaceOnStart = true;
                onStart.targets.Add(new AssetPlacerItem { assetBundleName = "ui", assetName = "logo", target = imageTarget });
                sprites = new GameObject("B").AddComponent<SpriteAssetPlacer>();
                sprites.targets.Add(new AssetPlacerItem { assetBundleName = "ui", assetName = "logo", target = spriteTarget });
                materials = new GameObject("C").AddComponent<MaterialAssetPlacer>();
                materials.targets.Add(new AssetPlacerItem { assetBundleName = "ui", assetName = "glow", target = materialTarget });
                particles = new GameObject("D").AddComponent<ParticleAssetPlacer>();
                particles.targets.Add(new AssetPlacerItem { assetBundleName = "ui", assetName = "glow", target = particleTarget });
            });
            int ended = 0;
            sprites.ReplaceAssets(() => ended++);
            materials.ReplaceAssets(() => ended++);
            particles.ReplaceAssets(() => ended++);
            Assert.True(Engine.RunUntil(() => ended == 3, 1f));
            WriteBundle("fx.@4x");
            sprites.targets.Add(new AssetPlacerItem { assetBundleName = "fx", assetName = "logo", target = spriteTarget });
            sprites.ReplaceAssets(() => ended++); // "ui" is loaded, "fx" not yet: one end, after both
            Assert.Equal(3, ended);
            Engine.Run(0.5f);
            Assert.Equal(4, ended);

            // Both bundles hold a logo, so the sprite target shows logo whichever bundle placed it
            // last.
            Assert.Equal("logo", imageTarget.GetComponent<Image>().sprite.name);
            Assert.Equal("logo", spriteTarget.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("glow", materialTarget.GetComponent<MeshRenderer>().material.name);
            Assert.Equal("glow", particleTarget.GetComponent<ParticleSystemRenderer>().material.name);

            // ClearAssets empties the sprite or material slot on each of its targets.
            onStart.ClearAssets();
            sprites.ClearAssets();
            materials.ClearAssets();
            Assert.Null(imageTarget.GetComponent<Image>().sprite);
            Assert.Null(spriteTarget.GetComponent<SpriteRenderer>().sprite);
            Assert.Null(materialTarget.GetComponent<MeshRenderer>().material);
        }
    }
}
