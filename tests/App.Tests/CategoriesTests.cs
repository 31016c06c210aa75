/*
 * Checks the category service in a started app. Every CategoryId resolves to its own category, and
 * the top level holds some categories but not others. The insurance pro forms appear under their
 * parent only while the setting enables them. After two records are created, UpdateCount totals
 * them into their category and each ancestor and sends a CountChanged message. The settings flag
 * is flipped between two GetCategories calls on the same parent object, so the listing is expected
 * to follow the flag as it stands at each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Acknowledge;
using Xamarin.Forms;

namespace App.Tests;

public class CategoriesTests
{
    [Fact]
    public async Task TheTreeHoldsEveryCategoryListsProFormsByTheirSettingAndCountsRecordsInTheParents()
    {
        await using var session = await AppSession.Start();
        await session.WaitForPage<AcknowledgePage>();
        var categories = AppIocSetup.Container.Resolve<ICategoriesService>();
        var settings = AppIocSetup.Container.Resolve<IAppSettings>();

        // Each CategoryId value must map back to a category carrying that same Id, so an enum
        // value with no entry, or with a wrong entry, fails here.
        Assert.All(Enum.GetValues<CategoryId>(), id => Assert.Equal(id, categories.GetCategory(id).Id));
        // Without an argument, GetCategories gives only the top level: Pet is listed there, while
        // FinancialBank is expected only further down.
        var top = categories.GetCategories().Select(c => c.Id).ToList();
        Assert.Contains(CategoryId.Pet, top);
        Assert.DoesNotContain(CategoryId.FinancialBank, top);

        var insurance = categories.GetCategory(CategoryId.FinancialInsurance);
        settings.EnableInsuranceProForms = false;
        Assert.DoesNotContain(categories.GetCategories(insurance), c => c.Id == CategoryId.FinancialInsuranceAutoPro);
        settings.EnableInsuranceProForms = true;
        Assert.Contains(categories.GetCategories(insurance), c => c.Id == CategoryId.FinancialInsuranceAutoPro);

        var records = AppIocSetup.Container.Resolve<ICloudDataService<Information>>();
        // The two records sit in two sibling card categories under the same charge parent. Their
        // CategoryId is stored as the byte value of the enum.
        await records.Create(new Information { CategoryId = (byte)CategoryId.FinancialDebtsIOweChargeVisa, EncryptedJson = "a" });
        await records.Create(new Information { CategoryId = (byte)CategoryId.FinancialDebtsIOweChargeAmex, EncryptedJson = "b" });
        var changed = new List<CategoryId>();
        // The list itself is the subscriber, and the same object is the key that the Unsubscribe
        // at the end uses.
        MessagingCenter.Subscribe<ICategoriesService, ICategory>(changed, "CountChanged", (sender, category) => changed.Add(category.Id));

        await categories.UpdateCount();

        // Trace: one Visa record plus one Amex record give 2 at the charge parent and the same 2
        // at the Financial root, while Pet, which holds no records, stays at 0.
        Assert.Equal(2, categories.GetCategory(CategoryId.FinancialDebtsIOweCharge).Count);
        Assert.Equal(2, categories.GetCategory(CategoryId.Financial).Count);
        Assert.Equal(0, categories.GetCategory(CategoryId.Pet).Count);
        Assert.Contains(CategoryId.Financial, changed);
        MessagingCenter.Unsubscribe<ICategoriesService, ICategory>(changed, "CountChanged");
    }
}
