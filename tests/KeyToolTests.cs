/*
 * Runs the key tool as a separate process, then loads its output through the library's key
 * classes. The tests check the help text, key generation to the console or to a file, parameter
 * errors, and that a generated pair signs and verifies. A temporary folder for each instance, made
 * in the constructor and deleted in Dispose, holds the key files. Loading reports problems through
 * an Interaction passed by reference and returns null instead of throwing. One test also protects
 * a key file with the file tool and expects it to load unchanged.
 */
using System;
using System.IO;
using System.Text;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.NortaVexV2;
using Xunit;

namespace VeldaNix.Tests
{
    public class KeyToolTests : IDisposable
    {
        private const string Tool = "nortavex-key-tool.exe";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "keytool-" + Guid.NewGuid().ToString("N"));

        public KeyToolTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void HelpVersionAndSelfTestRun()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--help", out output));
            Assert.Contains("Generate a key-pair", output);
            Assert.Contains("-G -b <brand> -t <title> [-o <output file>]", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "--version", out output));
            Assert.Contains("nortavex-key-tool version 1.0.0", output);
            // Only the zero exit and the pass message are checked; the self-test runs with -v.
            Assert.Equal(0, ProgramRunner.Run(Tool, "--selftest -v", out output));
            Assert.Contains("NortaVexV2 self-test passed", output);
        }

        [Fact]
        public void GeneratePrintsTheKeysAsJson()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--generate -b 12AB -t Title -q", out output));
            // The output can start with other text, so parsing begins at the first brace.
            JSONObject json = JSONObject.Parse(output.Substring(output.IndexOf('{')));
            Assert.Equal("Title", json.GetString("title"));
            Assert.Equal("12AB", json.GetString("brand"));
            // The generated JSON includes the private key, checked only for being present.
            Assert.NotNull(json.GetString("private"));
        }

        [Fact]
        public void GenerateWritesAFileAndOverwritesItOnlyWithY()
        {
            string file = Path.Combine(dir, "keys.json"), output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "-G -b 12AB -t Title -o " + file, out output));
            string first = File.ReadAllText(file);
            // Without -y an existing output file is refused with 255 and left as it was; with -y
            // it is replaced by a new and different key pair.
            Assert.Equal(255, ProgramRunner.Run(Tool, "-G -b 12AB -t Title -o " + file, out output));
            Assert.Contains("Output file already exists", output);
            Assert.Equal(first, File.ReadAllText(file));
            Assert.Equal(0, ProgramRunner.Run(Tool, "-G -b 12AB -t Title -o " + file + " -y", out output));
            Assert.NotEqual(first, File.ReadAllText(file));
        }

        [Theory]
        [InlineData("-G -b 12AB01 -t Title", "Brand ID must be a 2-byte value")]
        [InlineData("-G -b 12AB", "Title must be specified")]
        public void GenerateRefusesBadParameters(string arguments, string message)
        {
            string output;
            Assert.Equal(255, ProgramRunner.Run(Tool, arguments, out output));
            Assert.Contains(message, output);
        }

        [Fact]
        public void KeysFromTheToolsFileSignAndVerify()
        {
            string file = Path.Combine(dir, "keys.json"), output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "-G -b 12AB -t Title -o " + file, out output));
            // interaction starts as null and stays null when both loads succeed, so any set value
            // marks a failure.
            Interaction interaction = null;
            WriterKeys writer = WriterKeys.LoadFromFile(file, ref interaction);
            ReaderKeys reader = ReaderKeys.LoadFromFile(file, ref interaction);
            Assert.Null(interaction);
            Assert.Equal(new byte[] { 0x12, 0xAB }, reader.BrandId);
            // Both halves come from one generated pair, so their key IDs match.
            Assert.Equal(writer.KeyId, reader.KeyId);

            byte[] data = Encoding.ASCII.GetBytes("card content");
            byte[] signature = writer.Sign(data);
            Assert.True(reader.Verify(data, signature));
            // Flipping one bit of the data must fail verification; flipping it back restores the
            // original data before the signature is damaged the same way.
            data[0] ^= 1;
            Assert.False(reader.Verify(data, signature));
            data[0] ^= 1;
            signature[0] ^= 1;
            Assert.False(reader.Verify(data, signature));
            // An empty signature must return false rather than throw.
            Assert.False(reader.Verify(data, new byte[0]));
            // A fresh pair for the same brand must not verify a signature from the tool's key.
            Assert.False(NortaVexV2.GenerateNewKeys(new byte[] { 0x12, 0xAB }).Verify(data, writer.Sign(data)));

            // A key file protected by nortavex-file-tool still loads
            Assert.Equal(0, ProgramRunner.Run("nortavex-file-tool.exe", "--protect=" + file, out output));
            // Only the key ID is compared after protecting, which shows the same writer key was
            // recovered.
            Assert.Equal(writer.KeyId, WriterKeys.LoadFromFile(file, ref interaction).KeyId);
        }

        [Fact]
        public void KeyLoadFailsWithoutKeys()
        {
            string file = Path.Combine(dir, "plain.json");
            // The file has brand and public fields but nothing the loaders accept as keys.
            File.WriteAllText(file, "{\"brand\": \"12AB\", \"public\": \"AAAA\"}");
            Interaction interaction = null;
            Assert.Null(WriterKeys.LoadFromFile(file, ref interaction));
            Assert.Equal(InteractionType.Error, interaction.Type);
            // interaction is reset before each load so each assert sees only that load's result.
            interaction = null;
            Assert.Null(ReaderKeys.LoadFromFile(file, ref interaction));
            Assert.Contains("no valid NortaVex V2 public keys", interaction.Message);
            interaction = null;
            // A missing file also gives null with an interaction set.
            Assert.Null(ReaderKeys.LoadFromFile(Path.Combine(dir, "missing.json"), ref interaction));
            Assert.NotNull(interaction);
        }
    }
}
