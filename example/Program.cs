/*
 * Command-line example: loads a photo, merges it with a 40-pixel navy band holding the text in
 * centred white sans-serif, saves the result and prints its size.
 */
using System;
using System.Drawing;
using ImageMergingLib;

// 用法: dotnet run --project example -- PHOTO TEXT LOCATION OUT.jpg
if (args.Length != 4)
{
    Console.WriteLine("usage: PHOTO TEXT LOCATION(Top|Left|Right|Botton) OUT.jpg");
    return 1;
}

Bitmap photo = new Bitmap(args[0]);
StringFormat format = new StringFormat();
format.Alignment = StringAlignment.Center;
format.LineAlignment = StringAlignment.Center;
// Enum.Parse throws on an unknown name but accepts a number such as 9, which gives an undefined
// location.
ImageMerging merging = new ImageMerging(photo, args[1], new Font(FontFamily.GenericSansSerif, 16),
                                        Color.Navy, Color.White, 40, format,
                                        Enum.Parse<TextLocation>(args[2]));
merging.Merge();
merging.SaveToFile(args[3]);
// With an undefined location Merge leaves NewBitmap null and SaveToFile writes nothing, so this is
// checked after saving.
if (merging.NewBitmap == null)
{
    Console.WriteLine("nothing written: " + args[2] + " is no TextLocation member");
    return 1;
}
Console.WriteLine(args[3] + ": " + merging.NewBitmap.Width + "x" + merging.NewBitmap.Height);
return 0;
