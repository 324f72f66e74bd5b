/*
 * Collects a page's content as draw callbacks in the order it is added and replays them on one
 * writer, which adds sheets when content overflows. Each builder method returns the new element,
 * and that element is filled only later when Draw runs, so content added to it after the call is
 * still drawn.
 */
using System;
using System.Collections.Generic;
using Dalmefen.PdfUtils.PdfCreation.Tables;

namespace Dalmefen.PdfUtils.PdfCreation;

/// <summary>
/// An A4 page whose text groups and tables are drawn top to bottom in the order they were added.
/// </summary>
public class Page
{
    private readonly List<Action<PageWriter>> _elements = new();
    private PageOrientation _orientation = PageOrientation.Portrait;

    public Page Orientation(PageOrientation orientation)
    {
        _orientation = orientation;
        return this;
    }

    public TextGroup TextGroup()
    {
        var textGroup = new TextGroup();
        _elements.Add(textGroup.Draw);
        return textGroup;
    }

    public Table Table()
    {
        var table = new Table();
        _elements.Add(table.Draw);
        return table;
    }

    public Table Table<T>(AutoTable<T> autoTable)
    {
        var table = autoTable.ToTable();
        _elements.Add(table.Draw);
        return table;
    }

    internal void Draw(PdfSharp.Pdf.PdfDocument pdf)
    {
        // One writer per page, so every sheet it adds takes this page's orientation.
        using var writer = new PageWriter(pdf, _orientation);
        foreach (var element in _elements)
        {
            element(writer);
        }
    }
}
