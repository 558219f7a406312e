/*
 * Runs the file protection tool as a separate process on a small JSON file and checks exit codes,
 * console messages and what is left on disk. Each test instance gets its own temporary folder,
 * created in the constructor and deleted in Dispose, so in-place protecting and unprotecting never
 * touch another test's file. Exit code 0 means success and 255 means failure throughout.
 */
using System;
using System.IO;
using VeldaNix.LibCs;
using Xunit;

namespace VeldaNix.Tests
{
    public class FileToolTests : IDisposable
    {
        private const string Tool = "nortavex-file-tool.exe";
        /// <summary>
        /// Unprotecting must restore this exact text, including its indentation, trailing newline
        /// and the two-decimal number, so any reformatting on the round trip fails the test.
        /// </summary>
        private const string Plain = "{\n  \"product\": \"NortaVex V2\",\n  \"keys\": {\n    \"brand\": \"12AB\"\n  },\n  \"date\": \"2026-12-14T09:00:00Z\",\n  \"rate\": 1.50\n}\n";
        /// <summary>
        /// A new GUID for each instance keeps tests that run in parallel out of each other's
        /// folders.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "filetool-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public FileToolTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "site.multiconf.json");
            File.WriteAllText(file, Plain);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void HelpAndVersionRun()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--help", out output));
            Assert.Contains("--protect=<plain .json file> [--output=<secure .json file>]", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "--version", out output));
            Assert.Contains("nortavex-file-tool version 1.0.0", output);
        }

        [Fact]
        public void ProtectThenUnprotectInPlaceGivesTheFileBack()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--protect=" + file, out output));
            Assert.Contains("Success!", output);
            string secure = File.ReadAllText(file);
            Assert.True(JSONObject.Parse(secure).GetBool("protected"));
            // The product name must not appear in the protected text, so the content is not stored
            // in clear.
            Assert.DoesNotContain("NortaVex", secure);
            Assert.Equal(0, ProgramRunner.Run(Tool, "--unprotect=" + file, out output));
            Assert.Equal(Plain, File.ReadAllText(file));
        }

        [Fact]
        public void RefusesToProtectAProtectedFileOrUnprotectAPlainOne()
        {
            string output;
            // The plain file from the constructor is refused for unprotecting before anything is
            // protected.
            Assert.Equal(255, ProgramRunner.Run(Tool, "--unprotect=" + file, out output));
            Assert.Contains("The input file is not protected", output);
            Assert.Equal(0, ProgramRunner.Run(Tool, "--protect=" + file, out output));
            string secure = File.ReadAllText(file);
            Assert.Equal(255, ProgramRunner.Run(Tool, "--protect=" + file, out output));
            Assert.Contains("The input file is already protected", output);
            // A refused second protect must leave the already protected file byte for byte
            // unchanged.
            Assert.Equal(secure, File.ReadAllText(file));
        }

        [Fact]
        public void ADamagedProtectedFileDoesNotUnprotect()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run(Tool, "--protect=" + file, out output));
            JSONObject json = JSONObject.Parse(File.ReadAllText(file));
            // The protected payload sits Base64-encoded in the "data" field of an otherwise normal
            // JSON object.
            byte[] value = Convert.FromBase64String(json.GetString("data"));
            // Flipping the lowest bit of the last decoded byte damages the content but keeps valid
            // Base64 and valid JSON, so the failure must come from the content check and not from
            // parsing.
            value[value.Length - 1] ^= 1;
            json.SetString("data", Convert.ToBase64String(value));
            File.WriteAllText(file, json.ToString());
            Assert.Equal(255, ProgramRunner.Run(Tool, "--unprotect=" + file, out output));
            Assert.Contains("The protected content is damaged", output);
            // A failed unprotect leaves the damaged file exactly as written.
            Assert.Equal(json.ToString(), File.ReadAllText(file));
        }

        [Fact]
        public void AMissingFileFails()
        {
            string output;
            // Nothing exists at this path, so the tool fails while reading.
            Assert.Equal(255, ProgramRunner.Run(Tool, "--protect=" + Path.Combine(dir, "missing.json"), out output));
            Assert.Contains("Failed to read the file", output);
        }
    }
}
