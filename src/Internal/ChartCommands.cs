/*
 * Static helpers that connect a chart's command collection to toolbars and to the gallery menu.
 * SetupCommandsBar creates the shared command UI if needed, ensures the dispatcher, fills the
 * collection from a resource set and may attach extensions. PopulateToolBar chooses one fixed list
 * of command ids for a toolbar, and ConfigureToolBar does this only for an empty toolbar.
 * AddGalleryCommands and RemoveGalleryCommand edit the sub-commands of the command at index 27.
 * Both turn IgnoreDirty on while they work and then restore its earlier value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal
{
	internal static class ChartCommands
	{
		/// <summary>
		/// Returns false for a null bar instead of throwing; otherwise it returns the bar's own
		/// Visible value.
		/// </summary>
		internal static bool IsBarVisible(IDockableBar bar)
		{
			if (bar == null)
			{
				return false;
			}
			return bar.Visible;
		}

		internal static Command GetGalleryCommand(ICommandCollection commands, Gallery gallery)
		{
			// Maps a gallery value to a command index, starting at 41. Lines (1) gives 41, Bar (2)
			// gives 42, None (0) gives 40, and Radar and Polar both give 51.
			return commands.GetCommandFromIndex((int)gallery - 1 + 41);
		}

		internal static void EnsureCommandUI()
		{
			// Creates the static CmdUI only when it is missing. Later calls keep and share the
			// existing instance.
			if (DravoTec.WinForms.CommandCollection.CmdUI == null)
			{
				DravoTec.WinForms.CommandCollection.CmdUI = new ContextMenuCommandUI();
			}
		}

		/// <summary>
		/// Steps run in order: ensure the command UI, load the "Tools.Commands" resource set,
		/// ensure the dispatcher, then Init the collection with that set and this chart.
		/// </summary>
		internal static void SetupCommandsBar(Chart chart, bool createDispatcher, bool skipExtensions)
		{
			EnsureCommandUI();
			System.Resources.ResourceSet resourceSet = chart.GetResourceSetFor("Tools.Commands", null);
			chart.EnsureCommandDispatcher(createDispatcher);
			CommandCollection commands = (CommandCollection)chart.Commands;
			((ICommandCollection)commands).Init(resourceSet, 16, 29440, 30207, 29952, chart);
			chart.RequestRepaint((RepaintFlags)983040);
			// Extensions are attached only when the chart reports them as worth serializing and
			// the caller did not pass skipExtensions.
			if (chart.ShouldSerializeExtensions() && !skipExtensions)
			{
				chart.Extensions.AttachTo(commands);
			}
		}

		internal static void PopulateToolBar(ICommandCollection commands, IToolBar toolBar, bool menuBar, bool useZoomMenu)
		{
			int[] commandIds;
			// menuBar is checked first, so when it is true useZoomMenu is ignored and the short
			// five-id list is used.
			if (menuBar)
			{
				commandIds = new int[]
				{
					29470,
					29457,
					29471,
					29458,
					29472
				};
			}
			else if (useZoomMenu)
			{
				// Same as the default list up to 29456, but it ends with 29553 instead of 29448,
				// -1, 29449.
				commandIds = new int[]
				{
					29513,
					29457,
					29443,
					-1,
					29467,
					29517,
					29518,
					-1,
					29445,
					29521,
					29519,
					29520,
					29447,
					-1,
					29522,
					29466,
					29453,
					29456,
					29553
				};
			}
			else
			{
				commandIds = new int[]
				{
					29513,
					29457,
					29443,
					-1,
					29467,
					29517,
					29518,
					-1,
					29445,
					29521,
					29519,
					29520,
					29447,
					-1,
					29522,
					29466,
					29453,
					29456,
					29448,
					-1,
					29449
				};
			}
			// The collection is assigned before Init receives the id list, -1 entries included.
			toolBar.Commands = commands;
			toolBar.Init(commandIds);
		}

		internal static void ConfigureToolBar(ICommandCollection commands, IToolBar toolBar, bool menuBar, bool useZoomMenu)
		{
			// Fills only a non-null toolbar that has no items yet. A populated toolbar is left as
			// it is, and repeated calls do nothing.
			if (toolBar != null && !toolBar.HasItems)
			{
				PopulateToolBar(commands, toolBar, menuBar, useZoomMenu);
			}
		}

		internal static void AddGalleryCommands(Chart chart, IGalleryType galleryType)
		{
			Bitmap bitmap = (Bitmap)galleryType.GetAttr(0, GalleryAttribute.GalleryBitmap, 0, null);
			// Without a bitmap the method returns before touching the collection, so nothing is
			// added and IgnoreDirty is not changed.
			if (bitmap == null)
			{
				return;
			}
			string[] texts = (string[])galleryType.GetAttr(0, GalleryAttribute.GalleryStrings, 0, null);
			int count = (int)galleryType.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
			CommandCollection commands = chart.Commands;
			ICommandCollection commandCollection = commands;
			// Saves IgnoreDirty and forces it on for the whole edit; the saved value is put back
			// on the last line.
			bool ignoreDirty = commandCollection.IgnoreDirty;
			commandCollection.IgnoreDirty = true;
			// AppendImage returns the first image index, and command i uses that index plus i. For
			// example, a first index of 5 with count 3 gives 5, 6 and 7.
			int imageIndex = commands.AppendImage(bitmap);
			// The bitmap is disposed right after appending and is not used again here.
			bitmap.Dispose();
			// Index 27 is the parent whose SubCommands list receives the new ids.
			// RemoveGalleryCommand uses the same index.
			Command galleryCommand = commandCollection.GetCommandFromIndex(27);
			// ReserveCommands gives the first id, and the loop hands out consecutive ids from it.
			// For example, starting at 30000 with count 3 gives 30000, 30001 and 30002.
			int commandId = commandCollection.ReserveCommands(count);
			int[] ids = new int[count];
			// If count is 0 the loop is skipped and an empty array is added. If texts has fewer
			// than count entries, texts[i] throws IndexOutOfRangeException.
			for (int i = 0; i < count; i++)
			{
				Command command = new Command(commandId);
				commands.Add(command);
				command.ImageIndex = imageIndex++;
				command.Text = texts[i];
				// Each new id is registered with its gallery type and its sub-type position i.
				chart.Extensions.RegisterGalleryCommand(commandId, galleryType, i);
				ids[i] = commandId;
				commandId++;
			}
			// All new ids join the parent command in one AddRange call after the loop.
			galleryCommand.SubCommands.AddRange(ids);
			commandCollection.IgnoreDirty = ignoreDirty;
		}

		/// <summary>
		/// Removes the id from the index-27 command's sub-commands when it is listed there, then
		/// removes it from the collection in any case, with IgnoreDirty forced on for the duration.
		/// </summary>
		internal static void RemoveGalleryCommand(Chart chart, int commandId)
		{
			CommandCollection commands = chart.Commands;
			ICommandCollection commandCollection = commands;
			bool ignoreDirty = commandCollection.IgnoreDirty;
			commandCollection.IgnoreDirty = true;
			Command galleryCommand = commandCollection.GetCommandFromIndex(27);
			int index = galleryCommand.SubCommands.IndexOf(commandId);
			// IndexOf gives -1 when the id is not listed, so the RemoveAt step is skipped.
			if (index >= 0)
			{
				galleryCommand.SubCommands.RemoveAt(index);
			}
			commandCollection.Remove(commandId);
			commandCollection.IgnoreDirty = ignoreDirty;
		}
	}
}
