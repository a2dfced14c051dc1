/*
 * Unit tests for shared helpers: keyed password encryption, joining an exception chain into one
 * message, and the OS version window of a driver store entry.
 */
using System;
using System.Security.Cryptography;
using QUALARA.Common.Drivers;
using QUALARA.Common.Extensions;
using QUALARA.Common.Util;
using Xunit;

namespace QUALARA.Tests
{
    public class CommonTests
    {
        [Fact]
        public void PasswordDecryptsOnlyWithTheKeyThatEncryptedIt()
        {
            const string clearText = "pässword 1";
            var cipherText = PasswordEncryptionHelper.Encrypt(clearText, "key");

            Assert.Equal(clearText, PasswordEncryptionHelper.Decrypt(cipherText, "key"));
            Assert.NotEqual(clearText, cipherText);
            Assert.NotEqual(cipherText, PasswordEncryptionHelper.Encrypt(clearText, "other key"));
            string decryptedWithOtherKey;
            // A wrong key may either throw CryptographicException or yield other text; both pass,
            // since the caught case becomes null, which never equals the clear text.
            try
            {
                decryptedWithOtherKey = PasswordEncryptionHelper.Decrypt(cipherText, "other key");
            }
            catch (CryptographicException)
            {
                decryptedWithOtherKey = null;
            }
            Assert.NotEqual(clearText, decryptedWithOtherKey);
        }

        [Fact]
        public void ErrorMessageFollowsWithInnerMessagesAfterBlankLines()
        {
            var e = new Exception("outer", new Exception("middle", new Exception("inner")));

            var nl = Environment.NewLine;
            // Messages run from the outermost to the innermost exception, each pair parted by one
            // blank line, that is two newlines.
            Assert.Equal("outer" + nl + nl + "middle" + nl + nl + "inner", e.ToErrorMessage());
        }

        [Fact]
        public void ShouldProcessIncludesFromVersionAndExcludesToVersion()
        {
            // The window is half-open: Windows7 is inside, while Windows10 and anything below
            // Windows7 are outside; an entry without WithVersion is processed for any version,
            // here 99.0.
            var info = new DriverStoreInfo("driver", new Version(1, 0), "driver.inf").WithVersion(OsInfo.Windows7, OsInfo.Windows10);

            Assert.False(info.ShouldProcess(OsInfo.WindowsVista));
            Assert.True(info.ShouldProcess(OsInfo.Windows7));
            Assert.False(info.ShouldProcess(OsInfo.Windows10));
            Assert.True(new DriverStoreInfo("driver", new Version(1, 0), "driver.inf").ShouldProcess(new Version(99, 0)));
        }
    }
}
