/*
 * Checks the folder queries of the SetFunc instance against a fresh temporary folder, then moves
 * the download and temp folders into it and back to the default root, checking that an existing
 * file travels both ways. The final SetFolder back to the default root restores the state the
 * first assertion expects. Dispose removes the card, the image file and the folder even when an
 * assertion fails midway.
 */
using System;
using System.ComponentModel;
using System.IO;
using WelnoRia.ELNENO.Ctl;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Job E12 through 001's SetFunc: the folder checks, moving the download and temp folders, and back to the defaults.</summary>
    public class CtlSettingTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "root" + Guid.NewGuid().ToString("N"));
        private readonly string _image = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N") + ".img");

        public CtlSettingTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            // Also called here, so a failure between MakeCard and the test's own Card.Remove does
            // not leave the card for later tests.
            Card.Remove();
            File.Delete(_image);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void E12_FolderChecksAndMovingTheDownloadAndTempFoldersAndBack()
        {
            SetFunc set = SetFunc.GetInstance();
            string defaultRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            Assert.Equal(defaultRoot, set.DownloadRoot);
            Assert.True(set.IsMount(_root));
            Assert.True(set.IsNoFAT32(_root));
            Assert.True(set.IsDiskFreeSpace(_root, _root));
            Assert.False(set.IsMapSD(_root));
            CtlCardTests.MakeCard(_image, "00012345");
            Assert.True(set.IsMapSD(_root));   // here every folder lies on drive "/", where the card is
            Card.Remove();

            // A nested file under the current download folder, used to show that SetFolder carries
            // existing contents to the new location and back again.
            string kept = Path.Combine(set.DownloadFolder, "AB1234CD00012345", "P1", "kept.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(kept));
            File.WriteAllText(kept, "data");

            // The worker and event arguments only satisfy the signature; SetFolder runs
            // synchronously on the test thread. The folder assertions compare exact strings.
            set.SetFolder(new BackgroundWorker(), new DoWorkEventArgs(null), _root, _root);
            Assert.Equal(_root + @"\SAU\Download", set.DownloadFolder);
            Assert.Equal(_root + @"\SAU\Temp", set.TempFolder);
            Assert.Equal("data", File.ReadAllText(Path.Combine(_root, "SAU", "Download", "AB1234CD00012345", "P1", "kept.zip")));
            Assert.False(File.Exists(kept));

            set.SetFolder(new BackgroundWorker(), new DoWorkEventArgs(null), defaultRoot, defaultRoot);
            Assert.Equal(defaultRoot, set.DownloadRoot);
            Assert.Equal("data", File.ReadAllText(kept));
            // Deletes the unit folder created above, so nothing is left in the default download
            // folder.
            Directory.Delete(Path.Combine(set.DownloadFolder, "AB1234CD00012345"), true);
        }
    }
}
