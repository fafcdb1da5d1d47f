/*
 * Reads a tree of persisted values back into objects and fills in their data. Scalar `Serialize`
 * overloads fetch text through the abstract `FindValue` hook and parse it with the configured
 * culture. `OpenElement` and `CloseElement` step in and out of nested elements through a depth
 * stack that the subclass's `ReadObject` and `FinishObject` hooks fill and drain. `ProcessObject`
 * resolves or creates each object, hands collections and arrays to `DeserializeObj` and
 * `DeserializeArray`, then lets `IPersistable` objects read their own members through this
 * instance. Each processed object is appended to `indexList`, so later by-reference entries can
 * point back to it by position; `Start` clears that list.
 */
using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {

	internal abstract class PersistBase2  : IPersistBase {
		protected abstract string		FindValue (string aName);
		protected abstract object		ReadObject   (object e);
		protected abstract void			FinishObject (object depth);
		protected abstract string		GetElementName (object o);
		protected abstract object		FindObject (string eName);
		protected abstract void			ReleaseItem (object e);
		protected abstract string		ReadAttribute (string aName);
		protected abstract IEnumerable	GetItems ();

		protected         PersistBase2 () : this (null, null) {
		}

		/// <summary>
		/// With a root object, type names given by callers are resolved relative to the root's
		/// namespace and assembly; without one, the assembly fields and `assemblyStack` stay null.
		/// </summary>
		protected         PersistBase2 (object aRoot, CultureInfo culture) {
			// A null culture falls back to the current thread culture, which is used for all
			// number parsing and item-name comparisons below.
			this.culture = culture ?? CultureInfo.CurrentCulture;

			if (aRoot != null) {
				Type objRoot = aRoot.GetType ();
				objNamespace = objRoot.Namespace + ".";
				curAssembly = objRoot.Assembly;
				curClassAssembly = curAssembly;
				assemblyStack = new Stack ();
			}
			flags    = PersFlags.Reading | PersFlags.Running;
			depthStack = new Stack ();
			indexList = new ArrayList ();
		}
		public virtual  bool   Start (object aRoot, string xmlLocalName, PersFlags aFlags) {
			// Reference indexes are positions in `indexList`, so each run must start from an empty
			// list.
			indexList.Clear ();
			return true;
		}
		public virtual  void   ClearElements () {
			// Items are released but not popped, so the stack still holds them afterwards.
			foreach (object o in depthStack)
			{
				if (o != null)
					ReleaseItem (o);
			}
		}

		public void			Dispose () {
			ClearElements ();
			if (defaultsPersist != null)
				defaultsPersist.Dispose ();
		}

		protected string GetCurrentName () {
			return namePrefix;
		}

		protected CultureInfo GetCulture () {
			return culture;
		}

		#region Public Methods

		/// <summary>
		/// All scalar overloads follow this pattern: a missing value returns false and, while
		/// `Reading` is set, leaves the caller's value untouched, otherwise it is reset to the
		/// default. Found text is parsed with `culture`, so for a double "1,5" reads as 1.5 under a
		/// comma-decimal culture.
		/// </summary>
		public  bool    Serialize (string  path, ref  bool      value, bool dflt) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = dflt;
				return false;
			}

			AdornmentPainter.ParseBoolean (s, out value);
			return true;
		}
		bool    IPersistBase.Serialize (string  path, ref  int       value, int dflt) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = dflt;
				return false;
			}

			// A malformed number throws here rather than returning false.
			value = int.Parse (s, culture);
			return true;
		}

		bool    IPersistBase.Serialize (string  path, ref  short     value, short dflt) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = dflt;
				return false;
			}

			value = short.Parse (s, culture);
			return true;
		}
		bool    IPersistBase.Serialize (string  path, ref  double    value, double dflt) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = dflt;
				return false;
			}

			value = double.Parse (s, culture);
			return true;
		}

		bool    IPersistBase.Serialize (string  path, ref  float     value, float dflt) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = dflt;
				return false;
			}

			value = float.Parse (s, culture);
			return true;
		}

		public  bool    Serialize (string  path, ref  string    value) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = null;
				return false;
			}

			value = s;
			return true;
		}

		bool    IPersistBase.Serialize (string  path, ref  Color     value) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = Color.Empty;
				return false;
			}

			value = AdornmentPainter.RGBColor (s);
			return true;
		}
		bool    IPersistBase.Serialize (string  path, ref  Point     value) {
			string s = FindValue (path);
			if (s == null) {
				if ((flags & PersFlags.Reading) == 0)
					value = Point.Empty;
				return false;
			}

			value = AdornmentPainter.ParsePoint (s);
			return true;
		}

		bool    IPersistBase.Serialize (string  path, ref  Image     value)
		{
			string s = null;
			if (!Serialize (path, ref s))
				return false;

			// The old image is disposed only once a path was found, just before it is replaced.
			if (value != null)
				value.Dispose ();

			value = Image.FromFile(s);
			return false;
		}

		bool    IPersistBase.Serialize (string  path, ref  Font      value) {
			string family;
			bool fbold = false, fitalic = false, funderline = false, fstrikeout = false;
			float size = 8;

			// A font is stored as its own element with one child value per attribute, so it must
			// be opened first and closed at the end.
			if (!OpenElement (path))
				return false;

			// Seeding from the existing font lets missing child values keep the current name,
			// size, bold, underline and strikeout settings while reading.
			if (value == null) {
				family = "Arial";
			}
			else {
				family = value.Name;
				fbold = value.Bold;
				funderline = value.Underline;
				fstrikeout = value.Strikeout;
				size = value.Size;
			}

			Serialize ("Name", ref family);
			if (family == null)
				family = "Arial";   	// semi-arbitrary font if no name in sight

			((IPersistBase) this).Serialize ("Size", ref size, 8f);				// "Size" is with respect to "font"
			Serialize ("Bold", ref fbold, false);
			Serialize ("Italic", ref fitalic, false);
			Serialize ("Underline", ref funderline, false);
			Serialize ("Strikeout", ref fstrikeout, false);
	
			// The four flags are OR-ed together, e.g. bold and italic give `FontStyle.Bold |
			// FontStyle.Italic`.
			FontStyle fs = FontStyle.Regular;

			if (fbold)
				fs |= FontStyle.Bold;
			if (fitalic)
				fs |= FontStyle.Italic;
			if (funderline)
				fs |= FontStyle.Underline;
			if (fstrikeout)
				fs |= FontStyle.Strikeout;

			value = new Font (family, size, fs, GraphicsUnit.Point);

			CloseElement ();						// go back up the stack to where we started

			return true;
		}

		public  System.Enum ParseEnum (string  path, System.Enum value, System.Enum dflt) {
			string s = FindValue (path);
			if (s != null)
				return (Enum) System.Enum.Parse (value.GetType (), s, true);

			if ((flags & PersFlags.Reading) != 0)
				return value;

			return dflt;
		}

		System.Enum IPersistBase.Serialize (string  path, System.Enum value, System.Enum dflt) {
			return ParseEnum (path, value, dflt);
		}

		public  object	Serialize (string path, object value, string aType, ObjFlags flags) {
			return ProcessObject (path, value, aType, flags);
		}


		#endregion
		#region IPersistBase Members

		PersFlags IPersistBase.Flags {
			get {
				return flags;
			}
			set {
				flags = value;
			}
		}
		int  IPersistBase.FileContents {
			get {
				return fileContents;
			}
			set {
				fileContents = value;
			}
		}
		int  IPersistBase.FileVersion {
			get {
				return fileVersion;
			}
			set {
				fileVersion = value;
			}
		}
		CultureInfo IPersistBase.Culture {
			get { return this.culture; }
			set { this.culture = value; }
		}

		public bool CanSerialize(string path)
		{
			return (this.FindValue(path) != null);
		}

		EventHandler IPersistBase.CreateObjectDelegate {
			get {
				return createObjectDelegate;
			}
			set {
				createObjectDelegate = value;
			}
		}

		/// <summary>
		/// Succeeds only when the subclass both finds the named element and turns it into a depth
		/// object; only then is something pushed, so `CloseElement` must be called only after a
		/// true result.
		/// </summary>
		public bool						OpenElement(string aName) {
			object newEl = FindObject (aName);
			if (newEl == null)
				return false;

			object newDepth = ReadObject (newEl);
			if (newDepth == null)
				return false;

			depthStack.Push (newDepth);
			return true;
		}
		public void						CloseElement() {
			// Pops the innermost open element and lets the subclass finish it, restoring the
			// previous reading position.
			object obj = depthStack.Pop ();
			FinishObject (obj);
		}

		#endregion

		#region Private Methods

		private object                  DeserializeObj(object obj, Type type, ObjFlags objFlags)
		{
			// List objects that expose integer indexes are filled in place by addressing existing
			// items, instead of clearing and re-adding.
			IListPersist objList = obj as IListPersist;
			ObjFlags childFlags = objFlags & ObjFlags.Propagate;

			if (objList != null)
			{
				int dim = objList.GetIndexes(out var indexNames);
				int[] indexVals = new int[dim];

				foreach (object childEl in GetItems ())
				{
					string index = GetElementName(childEl);
					// Only children named "ITEM" (any case) are items; other children are skipped.
					if (String.Compare(index, "ITEM", true, culture) != 0)
						continue;

					object itemEl = ReadObject (childEl);
					int i = 0;

					foreach (string indName in indexNames)
					{
						// Each index value comes from an attribute named after the index, in the
						// order `GetIndexes` returned them.
						if ((index = ReadAttribute (indName)) == null)
							break;

						indexVals[i++] = int.Parse (index, culture);
					}

					// An item is used only when every index attribute was present; for example,
					// with dim 2 and only the first attribute found, i stops at 1 and the item is
					// skipped.
					if (i == dim)
					{
						object item = objList.ItemFromIndex(indexVals);
						this.ProcessObject(null, item, null, childFlags);
					}

					FinishObject (itemEl);
				}
			 
				return obj;
			}

			if (type == null)
			{
				type = obj.GetType ();
			}

			Type itemType = null;
			// Typed collections must expose an `Item` indexer; its property type decides how each
			// item is built, and without it the object is returned unchanged.
			if ((objFlags & ObjFlags.UntypedItems) == 0) {
				PropertyInfo itemProp = type.GetProperty ("Item");
				if (itemProp == null)
					return obj;

				itemType = itemProp.PropertyType;
			}

			// The collection is emptied first, so after reading it holds only the stored items.
			SerializationHelper.TryClearCollection (obj);

			foreach (object childEl in GetItems ())
			{
				string index = GetElementName (childEl);
				if (String.Compare (index, "ITEM", true, culture) != 0)
					continue;

				object itemEl = ReadObject (childEl);
				object item = null;

				// Simple item types are stored as the element's own text and converted with the
				// type's `TypeConverter`; other types get a fresh instance that is then filled
				// recursively.
				if ((itemType != null) && SerializationHelper.IsSimpleType (itemType)) {
					TypeConverter tc = TypeDescriptor.GetConverter (itemType);
					string s = FindValue (null);
					item = tc.ConvertFrom (null, culture, s);
				} else {
					if (itemType != null)
						item = SerializationHelper.CreateSerializedObject (itemType, createObjectDelegate, curClassAssembly);

					item = ProcessObject (null, item, null, childFlags);
				}

				if (item != null)
					SerializationHelper.TryAddToCollection (obj, item);

				FinishObject (itemEl);
			}

			return obj;
		}

		private Object					DeserializeArray (Object objRet) {
			int iHigh = -1;

			// Non-array objects pass through unchanged.
			Array arrObj = objRet as Array;
			if (arrObj == null)
				return objRet;

			Type elemType = arrObj.GetType ().GetElementType ();
			ArrayList alObj = new ArrayList ();
			ArrayList alIndex = new ArrayList ();

			foreach (object childEl in GetItems ())
			{
				object itemEl = ReadObject (childEl);
				int num;

				try {
					// A missing "index" attribute makes `int.Parse` throw `ArgumentNullException`
					// and bad text throws `FormatException`; both fall back to slot 0.
					num = int.Parse (ReadAttribute ("index"), culture);
				}
				catch (FormatException) {
					num = 0;
				}
				catch (System.ArgumentNullException) {
					num = 0;
				}

				if (num > iHigh)
					iHigh = num;

				alIndex.Add (num);

				object el = null;
				if (SerializationHelper.IsSimpleType (elemType)) {
					TypeConverter tc = TypeDescriptor.GetConverter (elemType);
					string s = FindValue (null);
					el = tc.ConvertFrom (null, culture, s);
				} else {
					// Existing elements are reused and refilled in place; a new instance is
					// created only for empty or out-of-range slots.
					if (num < arrObj.Length)
						el = arrObj.GetValue (num);

					if (el == null)
						el = SerializationHelper.CreateSerializedObject (elemType, createObjectDelegate, curClassAssembly);

					// `NoElement` is passed because `ReadObject` has already positioned reading
					// inside this item's element.
					el = ProcessObject (null, el, null, ObjFlags.NoElement);
				}

				alObj.Add (el);
			
				FinishObject (itemEl);
			}

			// The array is replaced when a stored index is past its end; for example, length 2
			// with indexes 0 and 4 gives a new array of length 5 holding the old elements, and the
			// caller receives the new array.
			if (iHigh >= arrObj.Length) {			// needs expansion
				Array arrNew = Array.CreateInstance (elemType, iHigh + 1);	
				arrObj.CopyTo (arrNew, 0);
				arrObj = arrNew;
				objRet = arrObj;
			}

			int i = 0;  

			// Values are written only after all items are read, pairing `alObj` and `alIndex` by
			// position.
			foreach (object el in alObj)
			{
				arrObj.SetValue (el, (int) alIndex[i]);
				i++;
			}
								
			return objRet;
		}
		private Object					ProcessObject (string path, Object objRet, string xmlTypeName, ObjFlags objFlags) {
			Type type = null;
			IPersistable o = null;
			bool bOpened = false;
			bool bAssemblyPushed = false;

			// A by-reference entry stores the position of an object processed earlier in this run;
			// a number within range returns that same instance, and anything else keeps the
			// current value.
			if ((objFlags & ObjFlags.ByReference) != 0) {
				string reference = FindValue (path);
				int refIndex = 0;
				if (int.TryParse (reference, out refIndex) && (refIndex < indexList.Count))
					return indexList[refIndex];

				return objRet;
			}

			// Prefixed objects read their members from the current element with a name prefix, and
			// `NoElement` callers are already inside the element, so neither opens one.
			if ((objFlags & (ObjFlags.Prefixed | ObjFlags.NoElement)) == 0) {
				if ((path != null) && !OpenElement (path)) {
					// When the element is absent and `Reading` is not set, an existing persistable
					// object is reset by letting it serialize against a `PersistSerializer`
					// created with `PersFlags.None`.
					if ((objRet != null) && ((flags & PersFlags.Reading) == 0)) {
						o = objRet as IPersistable;
						if (o != null) {
							if (defaultsPersist == null)
								defaultsPersist = new PersistSerializer (PersFlags.None);

							o.Serialize (false, defaultsPersist);
						}
					}

					// The object is still recorded so later reference indexes keep counting
					// correctly.
					indexList.Add (objRet);
					return objRet;
				}

				bOpened = (path != null);
			}

			if (xmlTypeName != null) {
				// Explicit type names are relative to the root object's namespace.
				xmlTypeName = objNamespace + xmlTypeName;
			} else {
				xmlTypeName = ReadAttribute ("type");
				string typeAssembly = ReadAttribute ("assembly");

				// A stored type and assembly switch resolution to that assembly for this object
				// and its children; the previous one is restored before returning.
				if ((xmlTypeName != null) && (typeAssembly != null)) {
					assemblyStack.Push (curAssembly);
					curAssembly = SerializationHelper.LoadAssemblyByName (typeAssembly, (flags & PersFlags.DesignTime) != 0);
					bAssemblyPushed = true;

					// An existing object of a different type than the stored one is discarded so a
					// matching instance is created.
					if ((objRet != null) && (objRet.GetType ().FullName != xmlTypeName))
						objRet = null;
				}
			}

			bool bResolved;
			if ((objRet == null) && (xmlTypeName == null)) {
				bResolved = false;
			} else if ((objRet != null) && ((flags & PersFlags.Reading) != 0)) {
				bResolved = true;
			} else {
				type = SerializationHelper.ResolveType (curAssembly, xmlTypeName);
				if (type != null)
					objRet = SerializationHelper.CreateSerializedObject (type, createObjectDelegate, curClassAssembly);

				bResolved = (type != null) && (objRet != null);
			}

			if (bResolved) {
				if ((objFlags & ObjFlags.Collection) != 0)
					objRet = DeserializeObj (objRet, type, objFlags);
				else if (((objFlags & ObjFlags.Array) != 0) || (objRet is Array))
					objRet = DeserializeArray (objRet);

				o = objRet as IPersistable;
				if (o != null) {
					string savedPrefix = null;

					// Prefixes nest by concatenation and are restored after the object has read
					// its members.
					if ((objFlags & ObjFlags.Prefixed) != 0) {
						savedPrefix = namePrefix;
						if (savedPrefix == null)
							namePrefix = path;
						else
							namePrefix += path;
					}

					// The object reads its own members through this instance, which can recurse
					// back into `ProcessObject` for child objects.
					o.Serialize (false, this);

					if ((objFlags & ObjFlags.Prefixed) != 0)
						namePrefix = savedPrefix;
				}
			}

			if (bOpened)
				CloseElement ();

			if (bAssemblyPushed)
				curAssembly = (Assembly) assemblyStack.Pop ();

			// Every object reaching this point is appended, including nulls, so indexes stay
			// aligned with processing order.
			indexList.Add (objRet);
			return objRet;
		}
		#endregion

		#region Instance Variables
		/// <summary>
		/// Assembly used to resolve type names; replaced while an object with its own "assembly"
		/// attribute is processed.
		/// </summary>
		Assembly                		curAssembly;
		/// <summary>
		/// Root object's assembly, fixed after construction and passed on when creating instances.
		/// </summary>
		Assembly                		curClassAssembly;
		String					        objNamespace;
		Stack 			        		assemblyStack;

		PersFlags               		flags;
		int                     		fileContents;
		int                     		fileVersion;
		EventHandler		    		createObjectDelegate;

		/// <summary>
		/// Created on first use and disposed with this instance; used only to reset objects whose
		/// element is missing.
		/// </summary>
		PersistSerializer				defaultsPersist;
		CultureInfo             		culture;
		/// <summary>
		/// Accumulated prefix for prefixed objects; exposed to subclasses through `GetCurrentName`.
		/// </summary>
		string			        		namePrefix;

		/// <summary>
		/// Depth objects for the currently open elements, innermost on top.
		/// </summary>
		Stack			        		depthStack;
		/// <summary>
		/// Objects processed since `Start`, in order; by-reference values are positions in this
		/// list.
		/// </summary>
		ArrayList				        indexList;

		#endregion
	}
}
