/*
 * Drives jobs E2 to E5 through the MapSDMng singleton, the way the UI calls it. A search registers
 * the inserted card as an XML record under SAU/Settings/MapSD, named model+serial_nickname.xml.
 * Because the singleton and that folder outlive each test, the constructor and Dispose both clear
 * the folder. Two images stand for two cards: since NMNATIVE_CARD holds one image at a time, each
 * MakeCard puts a new card in before the next search. CtlServerTests also uses Clear and MakeCard.
 */
using System;
using System.IO;
using System.Linq;
using WelnoRia.ELNENO.Ctl;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Jobs E2-E5 through 001's MapSDMng, as the UI calls it, on card images made with the card stand-in's tool.</summary>
    public class CtlCardTests : IDisposable
    {
        /// <summary>
        /// This is the shared machine folder, not a per-test one, so its contents must be removed
        /// by hand.
        /// </summary>
        public static readonly string Sau = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/SAU";
        private readonly string _imageA = Path.Combine(Path.GetTempPath(), "cardA" + Guid.NewGuid().ToString("N") + ".img");
        private readonly string _imageB = Path.Combine(Path.GetTempPath(), "cardB" + Guid.NewGuid().ToString("N") + ".img");
        /// <summary>
        /// GetInstance hands back the same manager to every test, so only the records folder is
        /// reset between them.
        /// </summary>
        private readonly MapSDMng _mng = MapSDMng.GetInstance();

        public CtlCardTests()
        {
            Clear("/Settings/MapSD");
        }

        public void Dispose()
        {
            Clear("/Settings/MapSD");
            Card.Remove();
            File.Delete(_imageA);
            File.Delete(_imageB);
        }

        // The tests leave under \SAU none of the folders they make or fill: a later run of the program starts as a user's would.
        internal static void Clear(params string[] dirs)
        {
            // The delete is recursive, and a folder that is not there is skipped, so Clear can run
            // before anything exists.
            foreach (string dir in dirs)
                if (Directory.Exists(Sau + dir)) Directory.Delete(Sau + dir, true);
        }

        /// <summary>
        /// Model, ID code and package are fixed, so two cards made here differ only in serial and
        /// therefore in record name.
        /// </summary>
        internal static void MakeCard(string image, string serial, string extra = "")
        {
            Card.Make(image, "AB1234CD", serial, "02000001", "01020304",
                "-p 10:101 -i 0000011000013000 -a 0000012000013000 -s 00011000,00012000,00000000 " + extra);
        }

        private string[] Records()
        {
            // Names are sorted so the assertions do not depend on the order in which the directory
            // lists its files.
            return Directory.GetFiles(Sau + "/Settings/MapSD").Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void E2_SearchRegistersEachCardAndOnlyFlagsAnInvalidOne()
        {
            MakeCard(_imageA, "00012345");
            _mng.MapSDSearch();
            MakeCard(_imageB, "00067890");
            _mng.MapSDSearch();

            // A new record is named model+serial twice: the nickname starts out as model+serial
            // until ChangeNickName replaces it.
            Assert.Equal(new[] { "AB1234CD00012345_AB1234CD00012345.xml", "AB1234CD00067890_AB1234CD00067890.xml" }, Records());
            Assert.False(_mng.IsExistsInValidMapSD);
            _mng.GetCurrentMapSD("AB1234CD00067890");
            MapSDInfo current = _mng.CurrentMapSD;
            // The drive is reported as the '/' drive letter followed by a colon, in parentheses.
            Assert.Equal(new[] { "AB1234CD", "00067890", "02000001", "01020304", "(/:)" },
                new[] { current.ModelNo, current.SerialNo, current.IdCode, current.PkgVersion, current.DriveLetter });
            Assert.Equal("0000012000013000", current.AllMapId);
            Assert.True(current.IsMapSDV12Over());

            // Image B is rewritten with a new serial and a broken checksum. The search flags an
            // invalid card but registers no third record.
            MakeCard(_imageB, "00055555", "-b");
            _mng.MapSDSearch();
            Assert.True(_mng.IsExistsInValidMapSD);
            Assert.Equal(2, Records().Length);
        }

        [Fact]
        public void E3_E4_E5_NicknameDetachAndDelete()
        {
            MakeCard(_imageA, "00012345");
            _mng.MapSDSearch();
            _mng.GetCurrentMapSD("AB1234CD00012345");

            // Renaming changes only the part of the file name after the underscore, so the card
            // keeps its model+serial key.
            _mng.ChangeNickName("AB1234CD00012345", "くるま");
            Assert.Equal(new[] { "AB1234CD00012345_くるま.xml" }, Records());
            Assert.Equal("くるま", _mng.CurrentMapSD.NickName);

            // After the detach, the card is no longer counted on "/", even though NMNATIVE_CARD
            // still points at its image.
            Assert.True(_mng.MapSDDetach("AB1234CD00012345"));
            Assert.Equal("", _mng.CurrentMapSD.DriveLetter);
            Assert.False(_mng.IsMapSD("/"));

            // Deleting the current card removes its record and also clears CurrentMapSD.
            _mng.DeleteMapSD("AB1234CD00012345");
            Assert.Empty(Records());
            Assert.Null(_mng.CurrentMapSD);
        }

        [Fact]
        public void E2_NoMoreThanTheMaximumNumberOfCardsIsRegistered()
        {
            // MaxMapSDCnt is static: the default is saved and put back in finally so that a
            // failing assertion does not leave later tests limited to one card.
            int max = ConfigInfo.MaxMapSDCnt;
            ConfigInfo.MaxMapSDCnt = 1;
            try
            {
                MakeCard(_imageA, "00012345");
                _mng.MapSDSearch();
                MakeCard(_imageB, "00067890");
                _mng.MapSDSearch();

                // With the limit at one, the second card gets no record, and IsMaxOverMapSD
                // reports that it was turned away.
                Assert.Equal(new[] { "AB1234CD00012345_AB1234CD00012345.xml" }, Records());
                Assert.True(_mng.IsMaxOverMapSD);
            }
            finally { ConfigInfo.MaxMapSDCnt = max; }
        }
    }
}
