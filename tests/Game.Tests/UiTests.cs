/*
 * Checks the atlas rectangle packer on a 64x64 sheet. Five sprites are packed one at a time, and
 * each must lie inside the sheet, have the size asked for and overlap none placed before it. A
 * 40x40 sprite is then refused, and freeing the first 32x32 sprite lets one of that size pack
 * again.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class UiTests
    {
        #region Atlas packing

        [Fact]
        public void AtlasPackerPlacesSpritesWithoutOverlapAndReportsWhenOneDoesNotFit()
        {
            RectanglePacker packer = new ArevaloRectanglePacker(64, 64);
            var placed = new List<RectanglePacker.Rectangle>();
            int[][] sizes = { new[] { 32, 32 }, new[] { 16, 48 }, new[] { 32, 16 }, new[] { 16, 16 }, new[] { 8, 24 } };

            foreach (int[] size in sizes)
            {
                RectanglePacker.Point at;
                Assert.True(packer.TryPack(size[0], size[1], out at));
                var rect = packer.GetRectangle(at.RectId);
                // The point TryPack returns must match the rectangle stored under its id, both in
                // position and in the requested size.
                Assert.Equal(new[] { at.X, at.Y, size[0], size[1] }, new[] { rect.X, rect.Y, rect.Width, rect.Height });
                Assert.True(rect.X >= 0 && rect.Y >= 0 && rect.Right <= 64 && rect.Bottom <= 64);
                Assert.DoesNotContain(placed, other => other.Intersects(rect));
                placed.Add(rect);
            }

            RectanglePacker.Point none;
            // The five sprites cover 1024+768+512+256+192 = 2752 of the 4096 pixels, which leaves
            // 1344, less than the 1600 a 40x40 needs.
            Assert.False(packer.TryPack(40, 40, out none));

            // Freeing a sprite gives its place back.
            packer.RemoveRect(placed[0].Id);
            RectanglePacker.Point again;
            Assert.True(packer.TryPack(32, 32, out again));
        }

        #endregion
    }
}
