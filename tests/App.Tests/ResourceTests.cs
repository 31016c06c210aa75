/*
 * Checks that localized text exists: every CategoryId gives a Category with a non-blank Title.
 * Each listed resource class, found by name in the models assembly, must have at least one static
 * string property, and none of them may be null or empty.
 */
using System;
using System.Linq;
using System.Reflection;
using MelriZo.Models;
using MelriZo.Models.Enums;

namespace App.Tests;

public class ResourceTests
{
    [Fact]
    public void EveryCategoryGetsItsTitle()
    {
        foreach (var id in Enum.GetValues<CategoryId>())
        {
            Assert.False(string.IsNullOrWhiteSpace(new Category(id).Title), id.ToString());
        }
    }

    [Theory]
    [InlineData("MelriZo.Resx.AppResources")]
    [InlineData("MelriZo.Resx.CategoryResources")]
    [InlineData("MelriZo.Resx.FieldResources")]
    public void EveryKeyOfTheResourceClassHasAValue(string className)
    {
        // Passing true to GetType makes it throw when the class name is not found, so a renamed
        // class fails the test.
        var keys = typeof(Category).Assembly.GetType(className, true)
            .GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(p => p.PropertyType == typeof(string))
            .ToList();

        Assert.NotEmpty(keys);
        Assert.All(keys, key => Assert.False(string.IsNullOrEmpty((string)key.GetValue(null)), key.Name));
    }
}
