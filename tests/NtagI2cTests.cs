/*
 * Tests the nortavex-ntagi2c tool as a separate process against a stubbed chip, plus the TLV,
 * config-record, Type 2 container and signature classes directly in memory. Every process run gets
 * the FT4222_STUB_STATE variable from Env, so all runs within one test act on the same chip state
 * file. xUnit builds a new instance per test, so each test starts with its own empty directory and
 * chip. The two key files come from one shared Keys fixture that is built before the first test
 * and deleted after the last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;
using VeldaNix.SmartReader.NtagFt422;
using Xunit;

namespace VeldaNix.Tests
{
    // nortavex-ntagi2c from its start on the FT4222 + NTAG I2C stand-in (a chip state file per
    // test), keys from nortavex-key-tool; then the TLV, Type 2 CC and signature rules.
    public class NtagI2cTests : IClassFixture<NtagI2cTests.Keys>, IDisposable
    {
        /// <summary>
        /// Class fixture: xUnit creates it once for the whole test class and passes it to every
        /// constructor call, so the key tool runs only twice per test run.
        /// </summary>
        public class Keys : IDisposable
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "ntagkeys-" + Guid.NewGuid().ToString("N"));
            public string A { get { return Path.Combine(Dir, "a.json"); } }
            public string B { get { return Path.Combine(Dir, "b.json"); } }

            public Keys()
            {
                Directory.CreateDirectory(Dir);
                string output;
                // Both key sets are made with the same options except -b and -t, so A and B are
                // distinct; the verify test relies on that to get a key mismatch.
                Assert.Equal(0, ProgramRunner.Run("nortavex-key-tool.exe", "-G -b 12AB -t A -q -o " + A, out output));
                Assert.Equal(0, ProgramRunner.Run("nortavex-key-tool.exe", "-G -b 34CD -t B -q -o " + B, out output));
            }

            public void Dispose()
            {
                // Recursive delete removes the generated key files together with the directory.
                Directory.Delete(Dir, true);
            }
        }

        private readonly Keys keys;
        /// <summary>
        /// A fresh GUID per test instance keeps tests from sharing or overwriting one another's
        /// chip state.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ntag-" + Guid.NewGuid().ToString("N"));
        private string State { get { return Path.Combine(dir, "chip.state"); } }
        /// <summary>
        /// Passed to ProgramRunner as an extra environment entry, so the child process's stub reads
        /// and writes this test's chip.state.
        /// </summary>
        private string Env { get { return "FT4222_STUB_STATE=" + State; } }
        private const string Tool = "nortavex-ntagi2c.exe";

        public NtagI2cTests(Keys keys)
        {
            this.keys = keys;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Adds one hex message per line to a file next to the chip state. The Response tests
        /// expect the tool to report each line as a message written over RF.
        /// </summary>
        private void RfWrite(string hex)
        {
            File.AppendAllText(State + ".rf", hex + "\n");
        }

        [Fact]
        public void HelpAndVersionPrint()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--help", out output));
            Assert.Contains("nortavex-ntagi2c --write-buffer <content buffer> --private <private keys file>", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "--version", out output));
            Assert.Contains("nortavex-ntagi2c version 1.0.0", output);
        }

        [Fact]
        public void ListInterfacesShowsEachOrNone()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "-L", out output, Env));
            Assert.Contains("Interface Index 1\n\tLocation=0x1012\n\tDescription=FT4222 B", output);
            // A second environment entry sets the stub's interface count to 0; the tool still
            // exits 0 and prints nothing.
            Assert.Equal(0, ProgramRunner.Run(Tool, "--list-interfaces", out output, Env, "FT4222_STUB_INTERFACES=0"));
            Assert.Equal("", output);
        }

        [Fact]
        public void WriteFromFileFormatsAndWritesAVerifiableCard()
        {
            string file = Path.Combine(dir, "content.txt"), output;
            // Two content lines; after a successful write the verify run shows only the second,
            // 0101CC, as the card content.
            File.WriteAllText(file, "0102AABB\n0101CC\n");
            Assert.Equal(0, ProgramRunner.Run(Tool, "-W " + file + " --private " + keys.A, out output, Env));
            Assert.Contains("Formatting the NTAG I2C", output);
            Assert.Contains("SUCCESS! The NTAG I2C is ready", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "-V -k " + keys.A, out output, Env));
            // 872 bytes equals 0x6D × 8, the same figure MemoryCard yields once formatted.
            Assert.Contains("The card is formatted, total capacity=872B", output);
            Assert.Contains("\tContent=0101CC\n", output);
        }

        [Fact]
        public void WriteBufferWritesTheCleanedUpContent()
        {
            string output;
            // Records are read as register, length, value: 02 AABBCC, 01 FF, 01 EE. The later 01
            // record replaces the earlier one, and the result is sorted by register, giving
            // 0101EE0203AABBCC.
            Assert.Equal(0, ProgramRunner.Run(Tool, "-B 0203AABBCC0101FF0101EE -k " + keys.A, out output, Env));
            Assert.Contains("Cleaned-up content=0101EE0203AABBCC", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "-V --public " + keys.A, out output, Env));
            Assert.Contains("\tContent=0101EE0203AABBCC\n", output);
        }

        [Fact]
        public void VerifyRejectsOtherKeysAndATamperedBlock()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "-B 0A03414243 --private " + keys.B, out output, Env));
            // Exit code 254 marks a verify failure here, and also the bad-content and
            // unsupported-card errors below.
            Assert.Equal(254, ProgramRunner.Run(Tool, "-V --public " + keys.A, out output, Env));
            Assert.Contains("The card's public keys doesn't match the ones provided", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "-V --public " + keys.B, out output, Env));

            // Block 2 starts with the content's length byte and then the content (0A 03 41...).
            string[] lines = File.ReadAllLines(State);
            // Each line of the state file starts with a two-digit block number and a space, and
            // the rest of the line is that block's hex bytes.
            int i = Array.FindIndex(lines, l => l.StartsWith("02 "));
            byte[] block = BinConvert.HexToBytes(lines[i].Substring(3));
            Assert.Equal(0x41, block[3]);
            // Changing a single content byte ('A' to 'a') leaves the stored public keys as they
            // were, so the keys still match but the signature check fails.
            block[3] = 0x61;
            lines[i] = "02 " + BinConvert.ToHex(block);
            File.WriteAllLines(State, lines);
            Assert.Equal(254, ProgramRunner.Run(Tool, "-V --public " + keys.B, out output, Env));
            Assert.Contains("The signature stored in the card is invalid", output);
        }

        [Fact]
        public void ResponseReadsWhatAReaderWroteOverRf()
        {
            string output;
            RfWrite("900548656C6C6F");
            Assert.Equal(0, ProgramRunner.Run(Tool, "-R", out output, Env));
            Assert.Contains("+SRamI2cReady", output);
            Assert.Contains("Got a response: Tag=90, Length=5\n\tValue=48656C6C6F\n\tValue=\"Hello\"", output);
        }

        [Fact]
        public void WaitResponseServesEachRfWriteUntilStopped()
        {
            RfWrite("9103010203");
            RfWrite("92024F4B");
            using (Process p = ProgramRunner.Start(Tool, "-w", Env))
            {
                string output = "";
                // Standard output is drained on its own thread so the pipe cannot fill while the
                // tool runs. The text stays available after Kill.
                var reader = new Thread(() => output = p.StandardOutput.ReadToEnd());
                reader.Start();
                // The tool must still be running after 8 seconds, because -w keeps serving until
                // it is stopped. Both queued RF writes must be reported before it is killed.
                Assert.False(p.WaitForExit(8000));
                p.Kill();
                // WaitForExit follows Kill so the process has ended and the pipe has closed before
                // Join waits for ReadToEnd to finish.
                p.WaitForExit();
                reader.Join();
                Assert.Contains("Got a response: Tag=91, Length=3\n\tValue=010203\n", output);
                Assert.Contains("Got a response: Tag=92, Length=2\n\tValue=4F4B\n\tValue=\"OK\"", output);
            }
        }

        [Fact]
        public void DumpPrintsTheBlocksAndSessionRegisters()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--dump", out output, Env));
            // Block 00 must start with 04 followed by 15 more hex bytes and three spaces. Rows 3A
            // and F8 are checked as exact text, and no row 3B may appear.
            Assert.Matches("\n00: 04[0-9A-F]{30}   ", output);
            Assert.Contains("\n3A: 0100F848080100", output);
            Assert.Contains("\nF8: 00000000000000000000000000000000", output);
            Assert.DoesNotContain("\n3B: ", output);
            Assert.Contains("NS_REG=00\n06: 00", output);
        }

        [Fact]
        public void ReleaseLeavesTheTagInPassThroughNfcToI2c()
        {
            // Run in this process, so the chip (powered up by the run, NC_REG 01 then: pass-through
            // off) is read afterwards through the handle the run left open.
            Environment.SetEnvironmentVariable("FT4222_STUB_STATE", State);
            try
            {
                MethodInfo main = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Tool)).GetType("NortaVexNtagI2c.Program").GetMethod("Main");
                Assert.Equal(0, main.Invoke(null, new object[] { new[] { "-Z", "-q" } }));
            }
            finally
            {
                // Cleared in finally so the variable does not stay set in the test process if Main
                // throws.
                Environment.SetEnvironmentVariable("FT4222_STUB_STATE", null);
            }
            // A direct read of NC_REG through the chip class must give exactly these three flags
            // ORed together.
            NTAG_I2C chip = new NTAG_I2C((IntPtr)1);
            Assert.Equal(NTAG_I2C.NC_REG_NFCS_I2C_RST_ON | NTAG_I2C.NC_REG_PASSTHROUGH_ON | NTAG_I2C.NC_REG_TRANSFER_DIR_NFC_TO_I2C, chip.ReadSessionRegister(NTAG_I2C.NC_REG_ADDR));
        }

        [Fact]
        public void InterfaceIsChosenByIndexOrLocation()
        {
            string output;
            // Index 0 resolves to the interface at location 0x1011, so giving that location
            // directly must also work.
            Assert.Equal(0, ProgramRunner.Run(Tool, "-D -i 0", out output, Env));
            Assert.Contains("Opening Interface by Location=0x1011", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "-D -i 0x1011", out output, Env));
            // Index 1 is the interface at location 0x1012 (see the listing test), which the stub
            // cannot configure as an I2C master. The tool then exits with 5, the same code as when
            // no interface exists.
            Assert.Equal(5, ProgramRunner.Run(Tool, "-D -i 1", out output, Env));
            Assert.Contains("Failed to configure the FTDI interface as I2C master", output);
        }

        [Fact]
        public void ArgumentContentAndDeviceErrorsEndTheRun()
        {
            string output;
            Assert.Equal(255, ProgramRunner.Run(Tool, "-B 0A03414243", out output, Env));
            Assert.Contains("Missing mandatory PARAMETER: --private (or -k)", output);
            // The second byte declares a length of 5, but only 3 value bytes follow, so the
            // content buffer is rejected.
            Assert.Equal(254, ProgramRunner.Run(Tool, "-B 0A05414243 --private " + keys.A, out output, Env));
            Assert.Contains("Failed to set the content, the supplied buffer is invalid", output);
            Assert.Equal(254, ProgramRunner.Run(Tool, "-V --public " + keys.A + " --i2c-address 0x56", out output, Env));
            Assert.Contains("The card is not supported", output);
            Assert.Equal(5, ProgramRunner.Run(Tool, "-V --public " + keys.A, out output, Env, "FT4222_STUB_INTERFACES=0"));
        }

        [Fact]
        public void TlvAndConfigDataRules()
        {
            // Tag 90 with length 3 takes 414243; the trailing FFFF is left out of the value.
            TLV tlv = TLV.Deserialize(BinConvert.HexToBytes("9003414243FFFF"));
            Assert.Equal(0x90, tlv.Tag);
            Assert.Equal(3, tlv.Length);
            Assert.Equal("414243", BinConvert.ToHex(tlv.Value));
            // The declared length is 3 but only one value byte follows, so the result is null
            // rather than a short TLV.
            Assert.Null(TLV.Deserialize(BinConvert.HexToBytes("900341")));

            // Last record of a register wins, records come out in register order, and an erase
            // record (no value) is kept.
            ConfigData config = ConfigData.FromBuffer(BinConvert.HexToBytes("050100" + "0201AA" + "0300" + "0201BB"));
            Assert.Equal("0201BB03000501" + "00", BinConvert.ToHex(config.Serialize()));
            // The second record declares 5 value bytes but only one remains, so the whole buffer
            // is rejected.
            Assert.Null(ConfigData.FromBuffer(BinConvert.HexToBytes("0201AA0305AA")));
            Assert.Null(ConfigData.FromBuffer(null));
            Assert.Null(new ConfigData.TLV(0x03, null).Value);
            Assert.Equal("0300", BinConvert.ToHex(new ConfigData.TLV(0x03, null).Serialize()));
        }

        // A Type 2 card in memory: block 0 in tagHeader, the data area in Area.
        private class MemoryCard : NfcForumType2CardInterface
        {
            /// <summary>
            /// Data area of 0x6D × 8 = 872 bytes, matching the size byte that Format writes into
            /// the container.
            /// </summary>
            public byte[] Area = new byte[0x6D * 8];

            public MemoryCard(string uid, string cc)
            {
                UseFakeNonce = true;
                UID = BinConvert.HexToBytes(uid);
                // 7 UID bytes plus 5 zero bytes put the 4 container bytes at header offsets 12 to
                // 15, which is where Format writes.
                tagHeader = BinConvert.HexToBytes(uid + "0000000000" + cc);
            }

            public override string GetDescription() { return "memory"; }

            protected override bool RawWrite(byte[] data, out Interaction interaction)
            {
                // Writes always start at the first byte of Area; bytes past data.Length keep their
                // old values.
                Array.Copy(data, Area, data.Length);
                interaction = null;
                return true;
            }

            public override byte[] RawRead(uint length, out Interaction interaction)
            {
                interaction = null;
                return BinUtils.Copy(Area, 0, (int)length);
            }

            public override bool Format(out Interaction interaction)
            {
                // Puts E1 10 6D 00 into the container bytes; the 6D at offset 14 yields the
                // 872-byte capacity asserted below.
                tagHeader[12] = 0xE1; tagHeader[13] = 0x10; tagHeader[14] = 0x6D; tagHeader[15] = 0x00;
                interaction = null;
                return true;
            }
        }

        [Fact]
        public void Type2CapabilityContainerRules()
        {
            uint capacity;
            Interaction i;
            var card = new MemoryCard("04112233445566", "00000000");
            // A container of all zeros is not formatted and not writable, but it can be formatted.
            // After Format all three answers reverse.
            Assert.False(card.IsFormatted(out capacity));
            Assert.True(card.IsFormattable(out capacity));
            Assert.False(card.IsWritable());
            Assert.True(card.Format(out i));
            Assert.True(card.IsFormatted(out capacity));
            Assert.Equal(872u, capacity);
            Assert.True(card.IsWritable());
            Assert.False(card.IsFormattable(out capacity));

            // A nonzero last container byte makes the card not writable, and 20 instead of 10 in
            // byte 13 makes it not formatted.
            Assert.False(new MemoryCard("04112233445566", "E1106D0F").IsWritable());
            Assert.False(new MemoryCard("04112233445566", "E1206D00").IsFormatted(out capacity));

            // A value of 255 bytes or more takes the 3-byte length; the TLVs must fit the capacity.
            byte[] value = new byte[300];
            value[299] = 0x77;
            Assert.True(card.WriteData(value, out i));
            // The value is 300 bytes: tag FD, FF to mark the long form, then 012C (300). The value
            // sits at 4 to 303 and the FE terminator at 4 + 300 = 304.
            Assert.Equal("FDFF012C", BinConvert.ToHex(card.Area, 0, 4));
            Assert.Equal(0xFE, card.Area[304]);
            Assert.Equal(value, card.ReadData(out i));
            // 870 bytes need 4 header bytes, a total of 874, which exceeds the 872-byte capacity,
            // so the write must fail.
            Assert.False(card.WriteData(new byte[870], out i));

            // NULL and other TLVs before the proprietary one are skipped; a terminator ends the search.
            Array.Copy(BinConvert.HexToBytes("000003020000FD01AAFE"), card.Area, 10);
            Assert.Equal("AA", BinConvert.ToHex(card.ReadData(out i)));
            // A terminator in the first byte ends the search before any proprietary TLV is found.
            card.Area[0] = 0xFE;
            Assert.Null(card.ReadData(out i));
        }

        [Fact]
        public void SignatureVerifiesOnTheWrittenCardOnly()
        {
            Interaction i = null;
            WriterKeys writer = WriterKeys.LoadFromFile(keys.A, ref i);
            // Writer and reader keys are loaded from the same file A, so the reader's public keys
            // match what the writer stores.
            ReaderKeys reader = ReaderKeys.LoadFromFile(keys.A, ref i);
            var card = new MemoryCard("04112233445566", "E1106D00");
            Assert.True(NortaVexV2.CreateWriter(card, writer, ConfigData.FromBuffer(BinConvert.HexToBytes("0102AABB"))).Write(ref i));
            NortaVexV2 read = NortaVexV2.CreateReader(card, reader);
            Assert.True(read.Read(ref i) && read.ReaderKeysMatch() && read.VerifySignature());

            // The same data area on another card (UID) does not verify.
            var copy = new MemoryCard("04998877665544", "E1106D00");
            // The copy gets every data byte, including the stored keys, so ReaderKeysMatch still
            // passes. Only the UID differs, and that alone makes VerifySignature fail.
            Array.Copy(card.Area, copy.Area, card.Area.Length);
            read = NortaVexV2.CreateReader(copy, reader);
            Assert.True(read.Read(ref i) && read.ReaderKeysMatch());
            Assert.False(read.VerifySignature());
        }
    }
}
