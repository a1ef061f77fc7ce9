/*
 * Builds MAUI views from flat content records and appends them to a layout the caller passes in.
 * Each method rebuilds the hierarchy by scanning the whole collection for records whose parent id
 * matches the current node's Id. Paragraphs and ordered lists share the page's FootnoteIndex
 * counter, so footnote numbers keep rising across every call made for one page, in call order.
 * AddOrderedList recurses into nested lists and calls AddDataTable for tables under a list item.
 * Text colours are read from the "body-font-color" entry of App.Settings each time a view is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using _2020Election.Controls;
using _2020Election.Models;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace _2020Election.Codes
{
    class LoadViews
    {
        /// <summary>
        /// Renders one grid row per title whose ParentId equals parent_id, with a bullet in the
        /// auto-width left column and the description in the star column, then adds the grid to
        /// layout. Titles with other parents use no row, so rows stay contiguous: for ParentIds [1,
        /// 2, 1] and parent_id 1 the matches land in rows 0 and 1. With no match an empty grid is
        /// still added.
        /// </summary>
        public static async void LoadTitles(List<Title> titles, int parent_id, string lang, Layout layout)
        {

            Grid titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            int i = 0;

            foreach (Title title in titles)
            {
                if (title.ParentId == parent_id)
                {
                    Label titleLabel = new Label()
                    { 
                        TextColor = Color.FromArgb(App.Settings["body-font-color"].Value), 
                        HorizontalTextAlignment = TextAlignment.Start 
                    };

                    titleLabel.Text = title.Description;
                    titleLabel.FontSize = 18;
                    titleLabel.LineHeight = 1.4;
                    titleLabel.FontFamily = "NamKhone";
                    titleLabel.Margin = new Thickness(20, 5, 20, 5);

                    // Tapping navigates to a Shell route built from the title Id and lang: Id 7
                    // with lang "en" gives "//content_7_lang_en". The lambda captures this
                    // iteration's title, so each label opens its own content.
                    titleLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () => { await Shell.Current.GoToAsync($"//content_{title.Id}_lang_{lang}"); })
                    });

                    // One row definition per match keeps the row count equal to the rows that i
                    // indexes.
                    titleGrid.RowDefinitions.Add(new RowDefinition());

                    // TextType.Html makes the label render the entity as a bullet glyph rather
                    // than as literal characters.
                    Label bulletLabel = new Label()
                    {
                        TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                        TextType = TextType.Html,

                        Text = "&#x2022;",
                        FontSize = 18,
                        LineHeight = 1.4,
                        Margin = new Thickness(10, 5, 10, 5)
                    };

                    titleGrid.SetColumn(bulletLabel, 0);
                    titleGrid.SetRow(bulletLabel, i);
                    titleGrid.Add(bulletLabel);

                    titleGrid.SetColumn(titleLabel, 1);
                    // Post-increment places the title label in the same row as its bullet, then
                    // advances to the next free row.
                    titleGrid.SetRow(titleLabel, i++);
                    titleGrid.Add(titleLabel);
                }
            }
            layout.Children.Add(titleGrid);
        }

        /// <summary>
        /// Builds one paragraph label from paragraph.Text, followed by a tappable " [n]" marker for
        /// each footnote, then appends it to slayout. If the page counter stands at 3 and the
        /// paragraph has two footnotes, the markers read [3] and [4] and the counter ends at 5.
        /// </summary>
        public static async void AddParagraph(ContentsPage page, Models.Content paragraph, StackLayout slayout)
        {
            JustifiedLabel label = new JustifiedLabel()
            {
                LineHeight = 1.4,

                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(20, 5, 20, 5),

            };

            FormattedString formattedString = new FormattedString();

            // The leading tab indents the paragraph's first line.
            formattedString.Spans.Add(new Span
            {
                TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                FontFamily = "NamKhone",
                Text = "\t" + paragraph.Text
            });

            foreach (FootNote footNote in paragraph.FootNotes)
            {
                // Copying the counter into a per-iteration local fixes this footnote's number for
                // the tap handler. Capturing page.FootnoteIndex itself would show whatever value
                // the counter holds when the user taps.
                int i = page.FootnoteIndex;
                Span footnoteSpan = new Span
                {
                    TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                    Text = " [" + i.ToString() + "]"
                };

                // The alert is titled with the footnote number and shows this footnote's text.
                footnoteSpan.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () => { await page.DisplayAlert(i.ToString(), $"{footNote.Text}", "OK"); })
                });

                formattedString.Spans.Add(footnoteSpan);
                page.FootnoteIndex++;
            }

            label.FormattedText = formattedString;
            slayout.Children.Add(label);
        }

        /// <summary>
        /// The caption goes below the image unless Option deserializes to CaptionPosition "top". A
        /// null or blank Option keeps the default ImageOption.
        /// </summary>
        public static void AddImage(Models.Content image, StackLayout slayout)
        {
            StackLayout simglayout = new StackLayout();
            slayout.Children.Add(simglayout);

            simglayout.Orientation = StackOrientation.Vertical;
            simglayout.Margin = new Thickness(10, 20, 10, 20);

            ImageOption imageOption = new ImageOption();
            if (image.Option != null)
            {
                // JSON text "null" deserializes to null, and the ?? then keeps the default option.
                imageOption = JsonConvert.DeserializeObject<ImageOption>(image.Option) ?? imageOption;
            }
            Microsoft.Maui.Controls.Image img = new Microsoft.Maui.Controls.Image();
            Label captionLabel = new Label();
            captionLabel.Text = image.Caption;
            captionLabel.FontSize = 16;
            captionLabel.FontFamily = "NamKhone";
            captionLabel.TextColor = Color.FromArgb(App.Settings["body-font-color"].Value);
            captionLabel.HorizontalTextAlignment = TextAlignment.Center;

            // Only the exact lowercase "top" moves the caption above the image. Any other value,
            // including "Top", leaves it below.
            if (imageOption.CaptionPosition == "top")
            {
                simglayout.Children.Add(captionLabel);
                simglayout.Children.Add(img);
            }
            else
            {
                simglayout.Children.Add(img);
                simglayout.Children.Add(captionLabel);
            }

            // The stored image path is appended to App.api_url as-is: base "base/" and path
            // "img/a.png" load "base/img/a.png".
            img.Source = App.api_url + image.Image;
        }

        /// <summary>
        /// Collects every "li" record whose Parent_Id equals ul_content.Id as text and shows them
        /// in a CollectionView, one bold label per item bound to its Text. Unlike AddOrderedList,
        /// it adds no footnote markers and does not look for tables or lists nested under the
        /// items. Items appear in the dictionary's enumeration order.
        /// </summary>
        public static void AddUnorderedList(ContentsPage page, Models.Content ul_content, Dictionary<string, Models.Content> Contents, StackLayout slayout)
        {
            ObservableCollection<Models.Content> lis = new ObservableCollection<Models.Content>();
            foreach (Models.Content listItem in Contents.Values)
            {
                if (listItem.Type == "li")
                {
                    // This is a string comparison, so Id 12 matches Parent_Id "12" but not "012".
                    if (listItem.Parent_Id == ul_content.Id.ToString())
                    {
                        lis.Add(listItem);
                    }
                }
            }
            
            CollectionView collectionView = new CollectionView();
            slayout.Children.Add(collectionView);
            collectionView.ItemsSource = lis;
            // The template is built for each item it displays, and the "Text" binding resolves
            // against that item's Content in lis.
            collectionView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout dynamic_stack_layout = new StackLayout();
                dynamic_stack_layout.Orientation = StackOrientation.Horizontal;

                Label label = new Label();
                label.TextColor = Color.FromArgb(App.Settings["body-font-color"].Value);
                label.FontAttributes = FontAttributes.Bold;
                label.VerticalOptions = LayoutOptions.End;
                label.SetBinding(Label.TextProperty, "Text");
                label.FontSize = 18;
                label.FontFamily = "NamKhone";

                dynamic_stack_layout.Add(label);

                return dynamic_stack_layout;

            });

        }
        /// <summary>
        /// Lays out each "li" child of ol_content as one grid row. The item's Caption sits in the
        /// auto-width left column. The right column holds a stack with the item text and its
        /// footnote markers, followed by any "table" or "ol" records whose parent is that item.
        /// Nested lists recurse into the item's stack, so an item's own footnote numbers come
        /// before those of its nested lists. The grid is appended to slayout only after every row
        /// is built.
        /// </summary>
        public static void AddOrderedList(ContentsPage page, Models.Content ol_content, Dictionary<string, Models.Content> Contents, StackLayout slayout)
        {
            Grid ordergrid = new Grid();

            ordergrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            ordergrid.ColumnDefinitions.Add(new ColumnDefinition());
            ordergrid.Margin = new Thickness(20, 5, 20, 5);

            // Counts matched items only, so rows stay contiguous however many non-matching records
            // come first.
            int row_number = 0;
            foreach (Models.Content li_content in Contents.Values)
            {
                if (li_content.Type == "li")
                {
                    if (li_content.Parent_Id == ol_content.Id.ToString())
                    {
                        Label caption = new Label()
                        {

                            Text = li_content.Caption,

                            VerticalTextAlignment = TextAlignment.Start,
                            HorizontalTextAlignment = TextAlignment.Start,
                            FontSize = 18,
                            FontFamily = "NamKhone",
                            LineHeight = 1.6,
                            Margin = new Thickness(0, 10, 10, 10),
                            TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                        };

                        Label label = new Label()
                        {


                            VerticalTextAlignment = TextAlignment.Start,
                            HorizontalTextAlignment = TextAlignment.Start,
                            LineHeight = 1.6,
                            FontSize = 18,
                            FontFamily = "NamKhone",
                        };

                        FormattedString formattedString = new FormattedString();
                        formattedString.Spans.Add(new Span
                        {
                            TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                            FontFamily = "NamKhone",
                            Text = li_content.Text
                        });

                        foreach (FootNote footNote in li_content.FootNotes)
                        {
                            // As in AddParagraph, the number is copied into a local for each
                            // footnote, so each alert shows the number printed on its own marker.
                            int footnoteIndex = page.FootnoteIndex;
                            Span footnoteSpan = new Span
                            {
                                TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                                Text = $" [{footnoteIndex}]"
                            };

                            footnoteSpan.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async () => { await page.DisplayAlert(footnoteIndex.ToString(), $"{footNote.Text}", "OK"); })
                            });

                            formattedString.Spans.Add(footnoteSpan);
                            page.FootnoteIndex++;
                        }

                        label.FormattedText = formattedString;

                        StackLayout listStackLayout = new StackLayout();
                        listStackLayout.Orientation = StackOrientation.Vertical;
                        listStackLayout.Margin = new Thickness(10, 10, 10, 10);
                        listStackLayout.Add(label);

                        ordergrid.RowDefinitions.Add(new RowDefinition());

                        ordergrid.Children.Add(caption);
                        ordergrid.Children.Add(listStackLayout);

                        ordergrid.SetColumn(caption, 0);
                        ordergrid.SetColumn(listStackLayout, 1);
                        ordergrid.SetRow(caption, row_number);
                        ordergrid.SetRow(listStackLayout, row_number);

                        // A second full scan of Contents finds this item's child tables and lists
                        // and adds them below the item text, in enumeration order. Records of
                        // other types, including "ul", are ignored here.
                        foreach (Models.Content childContent in Contents.Values)
                        { 
                            if (childContent.Type == "table")
                            {
                                if (childContent.Parent_Id == li_content.Id.ToString())
                                {
                                    AddDataTable(childContent, listStackLayout);
                                }
                            }
                            else if (childContent.Type == "ol")
                            {
                                if (childContent.Parent_Id == li_content.Id.ToString())
                                {
                                    // The recursive call gets the same page and Contents, so the
                                    // nested list sees every record and keeps advancing the shared
                                    // footnote counter. Recursion stops at items that have no "ol"
                                    // children.
                                    AddOrderedList(page, childContent, Contents, listStackLayout);
                                }

                            }

                        }
                        row_number++;
                    }
                    
                }
               
            }

            slayout.Children.Add(ordergrid);

        }

        /// <summary>
        /// Rebuilds an HTML-style table from datatable_content.DataTables, a flat list whose
        /// entries point to their parent by Parent_id and are told apart by tag. Sections are thead
        /// and tbody, rows under them are tr, and cells are th in header rows and td in body rows.
        /// The method overwrites the datarows and datacells lists on those objects. It then places
        /// all header rows, followed by all body rows, into one auto-sized grid inside a horizontal
        /// ScrollView.
        /// </summary>
        public static void AddDataTable(Models.Content datatable_content, StackLayout slayout)
        {

            DataTable? thead = null;
            DataTable? tbody = null;

            int table_columns = 0;

            // If several entries carry the same section tag, the last one seen becomes that
            // section.
            foreach (DataTable data in datatable_content.DataTables!)
            {
                if (data.tag == "thead")
                { 
                    thead = data; 
                }
                if (data.tag == "tbody")
                {
                    tbody = data;
                }
            }
            if (thead != null)
            {
                thead.datarows = new List<DataTable>();
                foreach (DataTable data in datatable_content.DataTables!)
                {
                    if (data.tag == "tr")
                    {
                        if (data.Parent_id == thead.Id.ToString())
                        {
                            thead.datarows.Add(data);
                        }
                    }
                }

                // Header rows take only "th" entries as cells.
                foreach (DataTable data in thead.datarows)
                {
                    data.datacells = new List<DataTable>();
                    
                    foreach (DataTable celldata in datatable_content.DataTables!)
                    {
                        if (celldata.tag == "th")
                        {
                            if (celldata.Parent_id == data.Id.ToString())
                            {
                                data.datacells.Add(celldata);
                            }
                        }
                    }
                }
            }

            if (tbody != null)
            {
                tbody.datarows = new List<DataTable>();
                foreach (DataTable data in datatable_content.DataTables!)
                {
                    if (data.tag == "tr")
                    {
                        if (data.Parent_id == tbody.Id.ToString())
                        {
                            tbody.datarows.Add(data);
                        }
                    }
                }

                foreach (DataTable data in tbody.datarows)
                {
                    data.datacells = new List<DataTable>();
                    // Counts this row's td cells so the grid gets as many columns as the widest
                    // body row: rows of 2, 4 and 3 cells give table_columns 4.
                    int row_columns = 0;
                    foreach (DataTable celldata in datatable_content.DataTables!)
                    {
                        if (celldata.tag == "td")
                        {
                            if (celldata.Parent_id == data.Id.ToString())
                            {
                                data.datacells.Add(celldata);
                                row_columns++;
                            }
                        }
                    }

                    if (row_columns > table_columns)
                    {
                        table_columns = row_columns;
                    }

                }
            }

            // A missing section becomes an empty list, so the layout loops need no null checks.
            // Every row in a present section already had datacells assigned above, which is why
            // the ! on datacells holds.
            List<DataTable> theadRows = thead?.datarows ?? new List<DataTable>();
            List<DataTable> tbodyRows = tbody?.datarows ?? new List<DataTable>();

            Grid grid = new Grid();
            grid.Margin = new Thickness(20, 10, 20, 10);

            // Each header row and each body row gets one auto-height row definition, in the order
            // the label loops below use row numbers.
            foreach (DataTable row in theadRows)
            {
                grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            }

            foreach (DataTable row in tbodyRows)
            {
                grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            }

            // The column count comes from body rows only.
            for (int i = 0; i < table_columns; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            }

            // row_number runs on through the body rows after the header rows, so the body starts
            // just below the header in one grid.
            int row_number = 0;

            foreach (DataTable row in theadRows)
            {
                int column_index = 0;
                foreach (DataTable cell in row.datacells!)
                {
                    Label label = new Label()
                    {
                        TextType = TextType.Text,
                        Text = cell.Description + "\t",
                        VerticalTextAlignment = TextAlignment.Start,
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 18,
                        LineHeight = 1.6,
                        FontAttributes = FontAttributes.Bold,
                        FontFamily = "NamKhone",
                        Margin = new Thickness(5, 10, 10, 10),
                        TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                    };
                    
                    grid.SetRow(label, row_number);
                    grid.SetColumn(label, column_index);
                    
                    grid.Children.Add(label);
                    column_index++;

                }
                row_number++;
            }

            foreach (DataTable row in tbodyRows)
            {
                int column_index = 0;
                // Body cells are regular weight with a taller line height than the bold header
                // cells.
                foreach (DataTable cell in row.datacells!)
                {
                    Label label = new Label()
                    {
                        Text = cell.Description + "\t",
                        VerticalTextAlignment = TextAlignment.Start,
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 18,
                        FontFamily = "NamKhone",
                        Margin = new Thickness(5, 10, 10, 10),
                        TextColor = Color.FromArgb(App.Settings["body-font-color"].Value),
                        LineHeight = 1.8,
                    };

                    grid.SetRow(label, row_number);
                    grid.SetColumn(label, column_index);
                    
                    grid.Children.Add(label);
                    column_index++;

                }
                row_number++;
            }

            // Horizontal scrolling lets a table wider than the screen keep its auto-width columns.
            ScrollView dynamicscrollview = new ScrollView();
            dynamicscrollview.Orientation = ScrollOrientation.Horizontal;
            dynamicscrollview.Content = grid;

            slayout.Children.Add(dynamicscrollview);

        }
        }
}
