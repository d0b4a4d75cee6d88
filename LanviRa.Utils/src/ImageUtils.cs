/*
 * Selects the variants of an Image that match optional style, language, density and option
 * filters, and builds recolored copies of those variants. GetImageItemsFor does the lazy
 * filtering, and the existence, single-item and default-fallback helpers build on it. Recoloring
 * runs from an Image or a list of items down to ChangeImageItemColor. That method copies the
 * bitmap, remaps its pixels in HSL space, writes a temporary PNG and loads it into a new ImageItem
 * that carries the given theme and options.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Image = Jalnora.Genexus.Common.Objects.Image;

namespace LanviRa.Utils
{
	public static class ImageUtils
	{
		/// <summary>
		/// True when at least one item passes the filters; the search stops at the first match.
		/// </summary>
		public static bool HasImagesFor(Image image, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
		{
			return GetImageItemFor(image, styleKey, languageKey, density, options) != null;
		}

		public static ImageItem GetImageItemFor(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
		{
			return GetImageItemsFor(img, styleKey, languageKey, density, options).FirstOrDefault();
		}

		public static ImageItem GetImageItemForWithDefault(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
		{
			return GetImageItemsForWithDefault(img, styleKey, languageKey, density, options).FirstOrDefault();
		}

		public static IEnumerable<ImageItem> GetImageItemsFor(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
		{
			// A filter left null is skipped, so with no arguments every item is yielded in
			// collection order.
			foreach (var imageItem in img.LocalizableImagePart.Images)
			{
				if (styleKey != null && imageItem.ThemeReference?.EntityKey != styleKey)
					continue;
				if (languageKey != null && imageItem.LanguageReference?.EntityKey != languageKey)
					continue;
				if (options != null)
				{
					if (!ImageItemMethods.EqualOptions(imageItem, options))
						continue;
				}
				// Density is compared ignoring case, so "HDPI" matches "hdpi".
				if (density != null && !String.Equals(density, imageItem.Density, StringComparison.InvariantCultureIgnoreCase))
					continue;
				yield return imageItem;
			}
		}

		public static IEnumerable<ImageItem> GetImageItemsForWithDefault(Image img, EntityKey styleKey = null, EntityKey languageKey = null, string density = null, Dictionary<string, string> options = null)
		{
			bool returnedItem = false;
			foreach (var imageItem in GetImageItemsFor(img, styleKey, languageKey, density, options))
			{
				returnedItem = true;
				yield return imageItem;
			}
			// The fallback runs only when the filters matched nothing. It first uses the image's
			// default reference, then the first stored item regardless of the filters, and yields
			// nothing if the image has no items.
			if (returnedItem)
				yield break;

			if (img.DefaultImageReference != null)
			{
				yield return (ImageItem)img.DefaultImageReference;
			}
			else if (img.LocalizableImagePart.Images.Count > 0)
			{
				yield return img.LocalizableImagePart.Images.First();
			}
		}

		/// <summary>
		/// Changes the pixels colors in the image from value to another
		/// </summary>
		public static void ChangeImageColor(Image image, Color fromColor, Color toColor, KBObjectReference themeReference, KBModel model)
		{
			var imgs = new List<ImageItem>();
			var imgsToAdd = new List<ImageItem>();
			// Results are buffered before Images is changed, so the lazy filter over that
			// collection finishes first. Only items matching the theme are replaced, and each
			// replacement keeps the old item's options.
			foreach (var imgItem in GetImageItemsFor(image, themeReference?.EntityKey))
			{
				imgs.Add(imgItem);
				imgsToAdd.Add(ChangeImageItemColor(imgItem, fromColor, toColor, themeReference, ImageItemMethods.GetOptions(imgItem), image.Name, model));
			}
			foreach (var img in imgs)
				image.LocalizableImagePart.Images.Remove(img);
			foreach (var imgItem in imgsToAdd)
				image.LocalizableImagePart.Images.Add(imgItem);
		}

		/// <summary>
		/// Changes the pixels colors in the image items from value to another
		/// </summary>
		public static List<ImageItem> ChangeImageItemsColor(List<ImageItem> imgItems, Color fromColor, Color toColor, string imgName, KBObjectReference themeReference, Dictionary<string, string> options, KBModel model)
		{
			var newImageItems = new List<ImageItem>();
			foreach (var imgItem in imgItems)
			{
				// Each item is cloned before recoloring, so the passed list is left as it was. The
				// same options are applied to every new item.
				newImageItems.Add(ChangeImageItemColor(imgItem.Clone(), fromColor, toColor, themeReference, options, imgName, model));
			}
			return newImageItems;
		}

		/// <summary>
		/// Changes the pixels colors in the image from value to another
		/// </summary>
		public static ImageItem ChangeImageItemColor(ImageItem imgItem, Color fromColor, Color toColor, KBObjectReference themeReference, Dictionary<string, string> options, string imageName, KBModel model)
		{
			// The PNG is named after the image in the temp folder, so calls with the same name
			// write to the same file before it is read back.
			var path = Path.GetTempPath() + imageName + ".png";
			// Drawing on a new Bitmap keeps the pixel changes off the source image.
			var img = new Bitmap(imgItem.Image.GetImage().Image);
			ChangeImageColor(img, fromColor, toColor).Save(path, ImageFormat.Png);
			// The new item takes the given themeReference rather than the theme of the item it
			// came from.
			var newImgItem = new ImageItem(model) { Image = SingleImage.FromFile(model, path), ThemeReference = themeReference };
			ImageItemMethods.UpsertOptions(newImgItem, options);
			return newImgItem;
		}

		/// <summary>
		/// Recolors the bitmap in place and returns that same bitmap.
		/// </summary>
		public static Bitmap ChangeImageColor(Bitmap bm, Color from, Color to)
		{
			var fromHsl = (HSLColor)from;
			var toHsl = (HSLColor)to;
			// Each channel is scaled by the ratio of target to source. For example, a from-hue of
			// 100 and a to-hue of 200 give a factor of 2, so a pixel with hue 50 becomes 100. A
			// source channel of zero has no ratio, so that channel takes the target's value.
			double hueTo = toHsl.Hue / fromHsl.Hue;
			double satTo = toHsl.Saturation / fromHsl.Saturation;
			double lumTo = toHsl.Luminosity / fromHsl.Luminosity;
			// Rows form the outer loop: i is the y coordinate and j the x coordinate for GetPixel
			// and SetPixel.
			for (int i = 0; i < bm.Height; i++)
			{
				for (int j = 0; j < bm.Width; j++)
				{
					Color col = bm.GetPixel(j, i);
					var hslCol = (HSLColor)col;
					hslCol.Hue = fromHsl.Hue == 0 ? toHsl.Hue : hslCol.Hue * hueTo;
					hslCol.Saturation = fromHsl.Saturation == 0 ? toHsl.Saturation : hslCol.Saturation * satTo;
					hslCol.Luminosity = fromHsl.Luminosity == 0 ? toHsl.Luminosity : hslCol.Luminosity * lumTo;
					var color = (Color)hslCol;
					// The original pixel's alpha is kept, and only the color comes from the HSL
					// result.
					var newCol = Color.FromArgb(col.A, color);
					bm.SetPixel(j, i, newCol);
				}
			}
			return bm;
		}
	}
}
