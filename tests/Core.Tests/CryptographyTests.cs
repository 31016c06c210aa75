using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BelbeLor.Core.Cryptography;

namespace Core.Tests;

public class CryptographyTests
{
    private sealed class Config : ICryptographyConfig
    {
        public string IV { get; } = CryptographyHelper.GenerateRandomNumber(16);
        public string EncryptionKey { get; } = CryptographyHelper.GenerateRandomNumber(32);
    }

    [Fact]
    public void TextAndFileRoundTripThroughTheService()
    {
        var service = new CryptographyService(new Config());
        var encrypted = service.Encrypt("récord ✓");
        Assert.DoesNotContain("cord", encrypted);
        Assert.Equal("récord ✓", service.Decrypt(encrypted));

        var dir = Directory.CreateTempSubdirectory().FullName;
        var data = RandomNumberGenerator.GetBytes(3 * 1048576 + 7);
        File.WriteAllBytes(Path.Combine(dir, "plain"), data);
        service.EncryptFile(Path.Combine(dir, "plain"), Path.Combine(dir, "plain.aes"));
        service.DecryptFile(Path.Combine(dir, "plain.aes"), Path.Combine(dir, "back"));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "back")));
    }

    [Fact]
    public void PasscodeWrapGivesTheKeyBackOnlyForTheRightPasscode()
    {
        var iv = CryptographyHelper.GenerateRandomNumber(16);
        var key = CryptographyHelper.GenerateRandomBytes(32);
        var wrapped = Convert.FromBase64String(CryptographyHelper.EncryptWithKeyPasscode("right passcode", iv, key, 32));

        Assert.Equal(Convert.ToBase64String(key), CryptographyHelper.DecryptKeyWithPasscode("right passcode", iv, wrapped, 32));
        var text = Convert.FromBase64String(CryptographyHelper.EncryptWithKeyPasscode("right passcode", iv, Encoding.UTF8.GetBytes("answer"), 32, 1000));
        Assert.Equal("answer", CryptographyHelper.DecryptTextWithPasscode("right passcode", iv, text, 32));

        for (var i = 0; i < 20; i++)
        {
            try
            {
                Assert.NotEqual(Convert.ToBase64String(key), CryptographyHelper.DecryptKeyWithPasscode("wrong " + i, iv, wrapped, 32));
            }
            catch (CryptographicException)
            {
            }
        }
    }
}
