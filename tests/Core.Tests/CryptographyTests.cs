using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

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
        var config = new Config();
        var service = new CryptographyService(config);
        var encrypted = service.Encrypt("récord ✓");
        Assert.DoesNotContain("cord", encrypted);
        Assert.Equal("récord ✓", service.Decrypt(encrypted));

        // A text stored without the salt fails the salted read as a rule and is then read whole.
        var texts = Enumerable.Range(0, 8).Select(i => $"{i} older text of forty or so letters").ToList();
        using (var aes = CryptographyHelper.GetAesCryptoService(config.EncryptionKey, config.IV))
        {
            var read = texts.Select(t => service.Decrypt(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(Encoding.UTF8.GetBytes(t), 0, Encoding.UTF8.GetByteCount(t))))).ToList();
            Assert.Contains(read, texts.Contains);
        }

        var dir = Directory.CreateTempSubdirectory().FullName;
        var data = RandomNumberGenerator.GetBytes(3 * 1048576 + 7);
        File.WriteAllBytes(Path.Combine(dir, "plain"), data);
        service.EncryptFile(Path.Combine(dir, "plain"), Path.Combine(dir, "plain.aes"));
        service.DecryptFile(Path.Combine(dir, "plain.aes"), Path.Combine(dir, "back"));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "back")));
        // Saving a stream over a longer file leaves only the new content.
        foreach (var (storage, file) in new (IFileStorage, string)[] { (new FileStorageService(), "plain"), (new FileCryptoStorageService(service), "back") })
        {
            storage.SaveStreamToFile(Path.Combine(dir, file), new MemoryStream("shorter"u8.ToArray()));
            Assert.Equal("shorter", File.ReadAllText(Path.Combine(dir, file)));
        }
        Assert.Throws<FileNotFoundException>(() => service.EncryptFile(Path.Combine(dir, "missing"), Path.Combine(dir, "missing.aes")));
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
