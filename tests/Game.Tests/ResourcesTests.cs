using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shipped placeholders through the code that loads them: a seated player's timer, a slots
    /// machine's reels and the stickers picker's pack.
    /// </summary>
    [Collection("Engine")]
    public class ResourcesTests
    {

        [Fact]
        public void SeatTimerRunsAlongThePortraitSplineWithItsMaterial()
        {
            UINode root = TestScreen.Create();

            // As GUIPlayerView.CreateProgress builds the timer around a seated player's portrait.
            UISplineProgress progress = UISplineProgress.Create(root, "progress", new Rect(0f, 0f, 120f, 150f), 3f,
                ResourceManager.Load<SplineSerialized>("PortraitSpline").GetSpline());
            progress.ScaleToRect(new Rect(0f, 0f, 126f, 156f), new RectOffset(10, 10, 10, 10));
            progress.Progress = 0.25f;

            Material material = progress.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("UI/ProgressPortrait", material.shader.name);
            Assert.Equal(0.25f, material.GetFloat("_Progress"));
            Bounds bounds = progress.GetComponent<MeshFilter>().sharedMesh.bounds;
            Assert.InRange(bounds.size.x, 120f, 140f);
            Assert.InRange(bounds.size.y, 150f, 170f);
        }

        [Fact]
        public void EachMachinesReelsSpinAndStopOnTheServersFall()
        {
            UINode root = TestScreen.Create();
            UINode group = UINode.Create(root, "reels_node", new Rect(100f, 100f, 600f, 300f));
            ReelData data = new ReelData(XElement.Parse("<REEL SYMBOLS=\"ABCDEFGA*#\"/>"));
            SlotsReelInfo[] falls = Enumerable.Range(0, 5).Select(_Column => new SlotsReelInfo(XElement.Parse("<REEL FALL=\"" + (_Column + 2) + "\"/>"))).ToArray();

            foreach (SlotsType type in new[] { SlotsType.GENIES, SlotsType.CLEOPATRA, SlotsType.BUFFALO, SlotsType.UNICORN_KINGDOM,
                SlotsType.MAYAN_JUNGLE, SlotsType.DIAMOND_RUSH, SlotsType.GRAND_FINAL })
            {
                UISlotsGameReels reels = UISlotsGameReels.Instantiate(group, type, new[] { data });

                Assert.Equal(SlotsUtils.GetColumnCount(), reels.Length);
                // Five columns of three items fit 600x300 at 100 an item, centred in the group.
                Assert.Equal(new Vector2(500f, 300f), reels.Rect.size);
                Assert.Equal(group.RectInLCS.center, reels.Rect.center);

                // As UISlotsView runs a spin: Slots.Spin sends its bet once the spin has started, and the
                // round's result stops the reels on the server's falls.
                bool started = false, stopped = false;
                reels.StartSpin(() => started = true);
                Engine.Run(30);
                Assert.True(started);
                Assert.True(reels[4].IsSpinning);
                reels.StopSpin(10, 60, falls, null, null, () => stopped = true);
                Engine.Run(600);

                Assert.True(stopped);
                for (int column = 0; column < reels.Length; column++)
                {
                    Assert.False(reels[column].IsSpinning);
                    for (int row = 0; row < 3; row++)
                        Assert.Equal("ABCDEFGA*#"[(column + 2 + row) % 10], reels[column].GetItem(row).ItemSymbol);
                }
                Object.DestroyImmediate(reels.gameObject);
            }
        }

        [Fact]
        public void SlotsSymbolWithoutAtlasDropsItsOldMaterialCopy()
        {
            UINode root = TestScreen.Create();
            // As a reel creates its items before the reels' atlas exists.
            UISlotsSprite sprite = UISlotsSprite.Create(root, "item", new Rect(0f, 0f, 100f, 100f), SlotsType.GENIES, new SlotsItemInfo('A'), null);
            Material first = sprite.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.True(first != null);

            sprite.ItemSymbol = 'B';

            Assert.True(sprite.GetComponent<MeshRenderer>().sharedMaterial != null);
            Assert.True(first == null, "the old copy is left alive");
        }

        [Fact]
        public void StickersPickerListsTheShippedPack()
        {
            Assert.Equal(new long[] { 1, 2 }, StickersManager.Stickers.Keys.OrderBy(_ID => _ID).ToArray());
            Assert.Equal("Stickers/sticker_1", StickersManager.GetSticker(1).Url);
        }
    }
}
