using System;
using System.Globalization;
using BelbeLor.Core.UI.Behaviors;
using BelbeLor.Core.UI.Converters;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace UI.Tests;

public class ConverterTests
{
    [Fact]
    public void InverseBoolConverterInvertsBothWays()
    {
        var converter = new InverseBoolConverter();
        Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
        Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void SfListViewCustomConverterPassesEventArgsOnAndTurnsTheLoadedOneIntoTheParameter()
    {
        var converter = new SfListViewCustomConverter();
        var tapped = new ItemTappedEventArgs();
        Assert.Same(tapped, converter.Convert(tapped, typeof(object), "loaded", CultureInfo.InvariantCulture));
        // Loaded event args are replaced by the converter parameter, so a command bound to Loaded
        // receives "loaded" and not the event args.
        Assert.Equal("loaded", converter.Convert(new ListViewLoadedEventArgs(), typeof(object), "loaded", CultureInfo.InvariantCulture));
    }

    [Fact]
    public void TappingARowRunsTheBoundCommandWithTheTappedItem()
    {
        // As on the sponsor pages: the list's ItemTapped event reaches the view model's command.
        object received = null;
        // The binding path is resolved by property name, so an anonymous object works as the
        // binding context.
        var list = new SfListView { BindingContext = new { ItemTappedCommand = new Command<ItemTappedEventArgs>(e => received = e.ItemData) } };
        var behavior = new EventToCommandBehavior { EventName = "ItemTapped", Converter = new SfListViewCustomConverter() };
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, "ItemTappedCommand");
        list.Behaviors.Add(behavior);

        // Raises the event by reading the list's non-public ItemTapped delegate field, since a
        // real tap cannot be simulated here. If that field is missing, or no handler was attached
        // when the behavior was added, this line throws before any assertion runs.
        var tapped = (EventHandler<ItemTappedEventArgs>)typeof(SfListView).GetField("ItemTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(list)!;
        tapped(list, new ItemTappedEventArgs { ItemData = "Sponsor 1" });

        Assert.Equal("Sponsor 1", received);
    }
}
