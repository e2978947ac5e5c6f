/*
 * Tests DefragController in a scratch folder. The first test builds a sparse file from three
 * separated blocks and expects a defrag of the folder to report that one file went from fully
 * fragmented, in three pieces, to not fragmented, with its bytes unchanged. The second test stores
 * 400 items, deletes one, initialises the controller again from the same XML file and expects the
 * other 399 back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class DefragTests
    {
        private readonly List<int> _progress = new List<int>();
        private readonly ProgressChangedCallback _progressCallback;
        private readonly NativeDllCrashedCallback _crashCallback = path => { };

        public DefragTests()
        {
            _progressCallback = p => _progress.Add(p);
        }

        [Fact]
        public void DefragJoinsTheExtentsOfAFragmentedFileAndKeepsItsContent()
        {
            string dir = NativeTestHelper.NewDirectory();
            string file = Path.Combine(dir, "game.pak");
            // Three blocks with holes between them: three extents on any file system.
            using (var stream = new FileStream(file, FileMode.Create))
            {
                foreach (int mb in new[] { 0, 1, 2 })
                {
                    // mb << 20 is mb times 1048576, so the blocks start at 0, 1 MiB and 2 MiB.
                    // Each block holds 4096 bytes of value mb + 1, that is 1, 2 or 3, so a moved
                    // block would show in the byte comparison.
                    stream.Seek(mb << 20, SeekOrigin.Begin);
                    stream.Write(Enumerable.Repeat((byte)(mb + 1), 4096).ToArray(), 0, 4096);
                }
            }
            // The snapshot includes the zero-filled gaps, so the whole file length of 2 MiB plus
            // 4096 is checked.
            byte[] before = File.ReadAllBytes(file);
            var controller = new DefragController();
            Assert.Equal(NativeOperateResult.Success, controller.InitModule(Path.Combine(dir, "defrag.xml"), _progressCallback, _crashCallback));

            var result = controller.StartDefrag(dir);

            Assert.Equal(NativeOperateResult.Success, result.Item1);
            Assert.Equal("1", result.Item2.TotalFiles);
            // Percentages come back as strings with two decimals.
            Assert.Equal("100.00", result.Item2.FragmentBefore);
            Assert.Equal("0.00", result.Item2.FragmentAfter);
            var fragmented = Assert.Single(result.Item2.FragmentFiles);
            Assert.Equal(file, fragmented.FileName);
            // FragmentsSize carries the piece count, one for each written block.
            Assert.Equal("3", fragmented.FragmentsSize);
            Assert.Equal(before, File.ReadAllBytes(file));
            Assert.Equal(100, _progress.Last());
            // A folder that does not exist answers FileNotExist.
            Assert.Equal(NativeOperateResult.FileNotExist, controller.StartDefrag(Path.Combine(dir, "missing")).Item1);
        }

        [Fact]
        public void DefragItemsAreKeptAndComeBackWhenTheyOutgrowTheBuffer()
        {
            string dir = NativeTestHelper.NewDirectory();
            string config = Path.Combine(dir, "defrag.xml");
            var controller = new DefragController();
            controller.InitModule(config, _progressCallback, _crashCallback);
            var items = new DefragCollection();
            // Far more text than the controller's first buffer of 20000 characters.
            items.AddRange(Enumerable.Range(0, 400).Select(i => new Defrag { Name = "Game " + i, Target = Path.Combine(dir, new string('d', 60) + i) }));
            // Each target is 60 'd' characters plus the index, about 400 × 80 characters of paths
            // alone.
            Assert.Equal(NativeOperateResult.Success, controller.AddDefragItems(items));
            // Deletion is by Target; the first item should not come back.
            Assert.Equal(NativeOperateResult.Success, controller.DeleteDefragItem(items[0].Target));

            // Initialising again reads the items back from the XML file.
            controller.InitModule(config, _progressCallback, _crashCallback);
            var kept = controller.GetDefragItems();

            Assert.Equal(NativeOperateResult.Success, kept.Item1);
            // Targets are sorted on both sides, so the order in which items come back does not
            // matter.
            Assert.Equal(items.Skip(1).Select(i => i.Target).OrderBy(t => t), kept.Item2.Select(i => i.Target).OrderBy(t => t));
            // Names survive the round trip as well; item 7 keeps "Game 7".
            Assert.Equal("Game 7", kept.Item2.Single(i => i.Target == items[7].Target).Name);
        }
    }
}
