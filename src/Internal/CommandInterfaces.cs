/*
 * Contracts for the command system behind menus and toolbars. An ICommandCollection owns the
 * commands, finds them by ID or by index, raises the command events and runs pushes and command
 * menus. Each ICommand keeps its state, style and text and lists its sub-commands by integer ID
 * through ISubCommandList. ICommandUI shows menus, ICommandPaint paints commands and is linked to
 * a collection through its Painter property, and IToolBar holds items.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Collections;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Resources;

	public interface ICommand
	{
		CommandStates State { get; set; }
		CommandStyles Style { get; set; }
		ISubCommandList SubCommands { get; }
		int ImageIndex { get; set; }
		String Text { get; set; }
		int ID { get;}
		int Position { get; }
		bool Checked { get; set; }
		bool Enabled {set; get;}
		ICommandCollection Commands { get; }
		int ParentIndex { get; set; }
	};

	public interface ISubCommandList : IEnumerable
	{
		int Count { get;}
		/// <summary>
		/// Entries are command IDs, not positions: IndexOf maps an ID back to its index, and Insert
		/// and Add take IDs.
		/// </summary>
		int this[int n]{get; set;}
		int SelectedIndex { get; set; }
		int IndexOf (int commandId);
		void Insert(int index, int commandId);
		void Add(int commandId);
		void RemoveAt (int index);
		int VirtualCount { get; }
	}

	public delegate void RenderItemCmdEventHandler(object sender, RenderItemCmdEventArgs e);
	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);

	[ComVisible(false)]
	public interface ICommandCollection 
	{
		event CommandEventHandler CommandEvent;
		event CommandEventHandler CommandChange;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		event RenderItemCmdEventHandler RenderItem;

		void OnDrawItem ( Graphics g, Font font, int id, int subIndex, int x, int y, int w, int h, DrawItemCmdState state, int param );
		void OnMeasureItem ( MeasureItemCmdEventArgs args );
		void OnCommandEvent ( CommandsEventArgs args  );
		void OnCommandChange ( object objSource, int nPos, int nID, int nPos2, int nID2 );
		void OnRederItem (RenderItemCmdEventArgs args);

		Image LoadImage ( string imageName );
		/// <summary>
		/// IDs and indexes are separate numbers: this maps an ID to an index, the indexer below
		/// takes an ID, and GetCommandFromIndex takes an index.
		/// </summary>
		int GetCommandIndexFromID (int id);
		Command GetCommandFromIndex (int index );
		bool DelayedInit ( bool forceIt );
		bool PushCommand(object objSource, int n, ICommand cmd, bool bSendListEvent, IUIObject uiObject);
		/// <summary>
		/// Unlike the overload above, this one returns nothing and carries a Point, a handler and
		/// menu flags, the same values ShowCommandMenu takes.
		/// </summary>
		void PushCommand(object objSource, int n, ICommand cmd, Point pt, CommandEventHandler handler, CommandMenuFlags menuFlags);

		/// <summary>
		/// Takes the predefined ID range and the first reserved ID; ReserveCommands, IsReserved and
		/// ResetReserved below also deal in reserved IDs.
		/// </summary>
		void Init(ResourceSet resMgr, int width, int firstPredefinedId, int lastPredefinedId, int firstReservedId, ILinkHost linkHost);
		int ProcessPush(object objSource, int n, ICommand icmd, out int nCmd2);
		void ShowCommandMenu(ICommand cmd, int nCmd, object objSource, Point pt, CommandEventHandler handler, CommandMenuFlags flags, IUIObject uiObject);

		int ReserveCommands(int amount);
		void ResetReserved();
		int Merge(ResourceSet resMgr, int amount);
		void Remove(int id);
		int GetGroupHead(ICommand command, out int groupOffset);
		bool IsReserved(int id);

		//properties
		ICommandPaint Painter { get; set; }
		Command this[int commandId] { get; }
		bool IgnoreDirty { get; set; }
		ILinkHost LinkHost { get; }
		Font Font { get; set; }
		bool Interactive { get; set; }
	};

	public interface ICommandUI
	{
		void ShowMenu(object objSource, Point pt, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, IUIObject uiObject);
		Font MenuFont { get; }
		Size MenuCheckSize { get; }
		bool IsClient {get; }

	}

	public interface ICommandPaint : IDisposable
	{
		void SyncSystem(bool menu, CommandStyles cmdStyle);
		void SetImage ( Image img, int wImg, int hImg );
		/// <summary>
		/// Both the rectangle and the CommandPaint record go by ref, so the painter can change them
		/// for the caller.
		/// </summary>
		void Paint ( 
			ICommandCollection cmds,
			IGraphicsEx gx, 
			ref Rectangle r, 
			CommandPaintFlags flags, ICommand cmd, 
			HiliteFlags hiliteFlags, 
			ref CommandPaint cmdPaint, int nCmd, 
			int nExtra
			);
		void OnMeasureItem (ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd );
		void OnDrawItem( ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd );

		int ListGapText {get;}
		System.Drawing.Size SizeFull { get; }
		System.Drawing.Size SizeGap { get; }
		int SeparatorGap { get; }
		int SelectorBox { get;}
		Font Font {set; get;}
		CommandPaintStyle Style {set; get; }
	}

	public interface IToolBar
	{
		void Init(int[] nItems);
		bool HasItems { get; }
		ICommandCollection Commands { get; set; }
		bool Dirty { get; set; }
		ICollection Items { get; }
	}
}
