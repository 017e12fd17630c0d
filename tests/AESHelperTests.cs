/*
 * Tests the static AESHelper routines: encryption pinned to exact ciphertexts, variants with
 * MD5-derived and short keys that round-trip, the shared-key check that gates the WithCheck
 * methods, key generation, and MD5 hex digests. Each test calls the helper directly with literal
 * inputs, and only the WithCheck test depends on the order of its calls.
 */
using System.Linq;
using System.Security.Cryptography;
using AppUpdaterC.Helper;
using Xunit;

namespace AppUpdaterC.Tests
{
    /// <summary>
    /// AESHelper keeps static state: its tests stay in this one class, which xunit runs one test at a time
    /// </summary>
    public class AESHelperTests
    {
        private const string Chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        [Fact]
        public void EncryptWithKeyIsAesEcb()
        {
            string cipher = AESHelper.Encrypt("hello", "1234567890123456");

            // The exact ciphertext is pinned, so any change to cipher mode, padding, key handling
            // or output encoding breaks this assertion.
            Assert.Equal("67fHA+Z12z2jlwOLTBeCPA==", cipher);
            Assert.Equal("hello", AESHelper.Decrypt(cipher, "1234567890123456"));
        }

        [Fact]
        public void EncryptWithMD5KeyNeedsTheSameKey()
        {
            string cipher = AESHelper.Encrypt_MD5_Key("hello", "secret");

            Assert.Equal("hello", AESHelper.Decrypt_MD5_Key(cipher, "secret"));
            // A wrong key must fail with a CryptographicException or a subclass of it, not return
            // other text.
            Assert.ThrowsAny<CryptographicException>(() => AESHelper.Decrypt_MD5_Key(cipher, "other"));
        }

        [Fact]
        public void EvvaFenIsAesCbcWithShortKeyAndDefaultIv()
        {
            string cipher = AESHelper.Encrypt_EvvaFen("hello", "short");

            Assert.Equal("DWOU5FMR+mI6xrKNVApHeQ==", cipher);
            Assert.Equal("hello", AESHelper.Decrypt_EvvaFen(cipher, "short"));
        }

        [Fact]
        public void WithCheckEncryptsOnlyAfterAValidSharedKey()
        {
            string evidence = AESHelper.PublieKey_Calculate("key");

            Assert.True(AESHelper.PublieKey_Check("key", evidence));
            string cipher = AESHelper.Encrypt_WithCheck("hello");
            Assert.NotEqual("hello", cipher);
            Assert.Equal("hello", AESHelper.Decrypt_WithCheck(cipher));

            // After a failed check both WithCheck methods return their input unchanged, so this
            // step must come after the successful round trip.
            Assert.False(AESHelper.PublieKey_Check("other", evidence));
            Assert.Equal("hello", AESHelper.Encrypt_WithCheck("hello"));
            Assert.Equal("hello", AESHelper.Decrypt_WithCheck("hello"));
        }

        [Fact]
        public void KeysHaveTheAskedLengthAndUseTheWholeSet()
        {
            // Lengths 16, 24 and 32 are kept, while 20 and 40 fall back to 16.
            Assert.Equal(new[] { 16, 24, 32, 16, 16 }, new[] { 16, 24, 32, 20, 40 }.Select(n => AESHelper.CreateAESKey(n).Length));
            Assert.All(AESHelper.CreateAESKey(32), c => Assert.Contains(c, Chars));
            // With 10000 characters, every one of the 62 is expected to appear at least once.
            Assert.Equal(Chars.OrderBy(c => c), AESHelper.CreateKey(10000).Distinct().OrderBy(c => c));
        }

        [Fact]
        public void MD5OfAString()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", AESHelper.GetMD5HashFromString("abc"));
        }
    }
}
