/*
 * Checks how the card reader classes NmNativeIF and NmMapSDInfo read a card image written by
 * mkcard. Each test builds its own image with Card.Make, which also points NMNATIVE_CARD at it so
 * that the reader finds a card on drive '/'. Dispose then takes the card away again. The tests
 * cover three things: the records come back as they were written, a broken checksum or a missing
 * card is rejected, and writing a map update ID and taking the card off both take effect.
 */
using System;
using System.IO;
using System.Linq;
using WelnoRia.ELNENO.Util;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>The card as Util (003) reads it, through the card stand-in and cards made with its tool.</summary>
    public class CardTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own image path.
        /// </summary>
        private readonly string _image = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N") + ".img");

        /// <summary>
        /// This runs after each test: clearing NMNATIVE_CARD leaves later tests with no card, and
        /// File.Delete does nothing if the image was never made.
        /// </summary>
        public void Dispose()
        {
            Card.Remove();
            File.Delete(_image);
        }

        /// <summary>
        /// The options give two program modules as id:version (-p), the init and all-update map IDs
        /// (-i, -a), three main-map versions (-s) and six dates (-m). The extra options, such as
        /// "-b", go at the end.
        /// </summary>
        private void MakeCard(string extra = "")
        {
            Card.Make(_image, "AB1234CD", "00012345", "02000001", "01020304",
                "-p 10:101 -p 11:205 -i 0020120101013000 -a 0020121001013000 -s 20120101,20121001,00000000 " +
                "-m 20120301,20130301,20140301,20120401,20120402,20120501 " + extra);
        }

        [Fact]
        public void CardRecordsReadBackAsWritten()
        {
            MakeCard();
            NmNativeIF native = new NmNativeIF();
            NmMapSDInfo info = new NmMapSDInfo();

            // CheckMapSD and GetMapSDIdInfo work without Initialize, while NmMapSDInfo needs
            // Initialize before its properties are read.
            Assert.True(native.CheckMapSD(Card.Drive));
            Assert.Equal("AB1234CD", native.GetMapSDIdInfo(Card.Drive)["Model"]);
            Assert.Equal("00012345", native.GetMapSDIdInfo(Card.Drive)["Serial"]);
            Assert.Equal(0, info.Initialize(Card.Drive));
            Assert.True(info.CheckMapSD2(Card.Drive));
            Assert.Equal(new[] { "AB1234CD", "00012345", "02000001", "01020304" },
                new[] { info.ModelNo, info.SerialNo, info.IDCode, info.PackageVersion });
            Assert.Equal(new[] { "10:101", "11:205" }, info.ProgramVersion.Select(p => p.Id + ":" + p.Version));
            Assert.Equal("0020120101013000", info.MapInitId["VERSION"]);
            Assert.Equal("0020121001013000", info.MapAllUpdateId["VERSION"]);
            // The card is made without a diff-update ID, so its VERSION reads back as an empty
            // string.
            Assert.Equal("", info.MapDiffUpdateId["VERSION"]);
            Assert.Equal(new[] { "20120101", "20121001", "00000000" },
                new[] { info.MainMapInitVer, info.MainMapBaseVer, info.MainMapDiffUpdateVer });
            // Of the six -m dates, the second one (20130301) is the one expected as
            // FREEUPDATEDATE.
            Assert.Equal("20130301", info.MapUpdInfo["FREEUPDATEDATE"]);
            Assert.Equal("DRABETIX", info.SoftwareName);
        }

        [Fact]
        public void BrokenChecksumOrNoCardIsNotAMapSd()
        {
            // With a broken checksum, Initialize still returns 0: only CheckMapSD2 rejects the
            // card.
            MakeCard("-b");
            NmMapSDInfo info = new NmMapSDInfo();
            Assert.Equal(0, info.Initialize(Card.Drive));
            Assert.False(info.CheckMapSD2(Card.Drive));

            Card.Remove();
            Assert.False(new NmNativeIF().CheckMapSD(Card.Drive));
        }

        [Fact]
        public void MapUpdateIdIsWrittenAndTakingTheCardOffRemovesIt()
        {
            MakeCard();
            NmNativeIF native = new NmNativeIF();
            // Kind 2 writes the diff-update ID, which is why the value shows up in MapDiffUpdateId
            // once the card is read again.
            native.SetMapUpdateID(2, Card.Drive, "0020130101003000");
            NmMapSDInfo info = new NmMapSDInfo();
            info.Initialize(Card.Drive);
            Assert.Equal("0020130101003000", info.MapDiffUpdateId["VERSION"]);
            Assert.True(info.CheckMapSD2(Card.Drive));

            // SdTakeOff returns 0 on success, and after it the card no longer counts as a map
            // card.
            Assert.Equal(0, native.SdTakeOff(Card.Drive));
            Assert.False(native.CheckMapSD(Card.Drive));
        }
    }
}
