using BelbeLor.Core;
using BelbeLor.Core.Extensions;
using BelbeLor.Core.Validations;

namespace Core.Tests;

public class RulesTests
{
    [Fact]
    public void ValidatableObjectCollectsTheMessagesOfTheFailedRules()
    {
        var passcode = new ValidatableObject<string>();
        var confirm = new ValidatableObject<string>();
        passcode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Required" });
        passcode.Validations.Add(new MinimumLengthRequiredRule(8));
        confirm.Validations.Add(new MustMatchRule(passcode) { ValidationMessage = "Must match" });

        Assert.True(passcode.IsValid);
        passcode.Value = "";
        Assert.False(passcode.IsValid);
        Assert.Equal("Required\nAt least 8 characters are required.", passcode.ErrorMessage.Replace("\r\n", "\n"));
        passcode.Value = "abcdefgh";
        Assert.True(passcode.IsValid);
        Assert.Equal("", passcode.ErrorMessage);

        confirm.Value = "abcdefgH";
        Assert.Equal(new[] { "Must match" }, confirm.Errors);
        confirm.Value = "abcdefgh";
        Assert.True(confirm.IsValid);
        Assert.True(new IsNotNullOrEmptyRule<int?>().Check(3));
    }

    [Fact]
    public void DistanceFromAPlaceToItselfIsZero()
    {
        Assert.Equal(0, MapHelper.CalculateDistance(46.21, 6.14, 46.21, 6.14, 'K'));
    }

    [Theory]
    [InlineData("someone@example.com", true)]
    [InlineData("someone@10.0.0.1", true)]
    [InlineData("someone@example", false)]
    [InlineData(null, false)]
    public void EmailRule(string email, bool valid)
    {
        Assert.Equal(valid, new IsValidEmailRule().Check(email));
    }

    [Fact]
    public void IntegerRuleIsStrict()
    {
        var rule = new IntegerGreaterThanRule(0);
        Assert.False(rule.Check(0));
        Assert.True(rule.Check(1));
    }

    [Theory]
    [InlineData("", PasswordStrength.Blank)]
    [InlineData("Ab1", PasswordStrength.VeryWeak)]
    [InlineData("password", PasswordStrength.VeryWeak)]
    [InlineData("abcdefgh12", PasswordStrength.Weak)]
    [InlineData("Password1", PasswordStrength.Medium)]
    [InlineData("Password1!", PasswordStrength.Strong)]
    [InlineData("Password1!xyz", PasswordStrength.VeryStrong)]
    public void PasswordStrengthRisesWithLengthAndKindsOfCharacters(string password, PasswordStrength expected)
    {
        Assert.Equal(expected, password.GetPasswordStrength());
        Assert.Equal(expected, PasswordChecker.GetPasswordStrength(password));
    }
}
