/*
 * Holds a hyperlink's URL, target and client-side script handlers, plus a set of bit flags, and
 * attaches to an owner UI object and a link host. It attaches either through Init or through
 * WithContext, which clones a shared instance for each owner. Init and the Url setter call
 * PostInit, which marks the host once a URL or post-back URL is present. The macro-expansion bit
 * is recomputed from the URL, and FinalUrl resolves the URL through the host, then expands macros
 * only when owner, host and that bit are all set.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using Cfx = DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
 [TypeConverter(typeof(ExpandableObjectConverter))]
 public sealed class Link :
  Cfx.ILink,
  Cfx.IPersistable {
  public Link() {}
  /// <summary>
  /// Setting both post-back bits makes post-back the recorded default, so ShouldSerializePostBack
  /// stays false while PostBack remains on.
  /// </summary>
  internal Link(Cfx.IUIObject owner, Cfx.ILinkHost host, bool forceCallback) {
   Init(owner, host);
   if (forceCallback) {
    flags |= (LinkFlags.PostBackFlag | LinkFlags.ExplicitPostBackFlag);
   }
  }

  // the link of the global attributes has no UI owner: each point gets one through WithContext
  internal Link(GlobalAttributes owner, Cfx.ILinkHost host, bool forceCallback)
   : this((Cfx.IUIObject)null, host, forceCallback) {
  }
 
  // Lifetime .................................................................
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void Init(Cfx.IUIObject owner, Cfx.ILinkHost host) {
   Init(owner, host, false);
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void Init(Cfx.IUIObject owner, Cfx.ILinkHost host, bool forceCallback) {
   this.owner = owner;
   this.host = host;
   // Only this overload with forceCallback true sets InitializedFlag; the two-argument overload
   // passes false.
   if (forceCallback) {
    flags |= LinkFlags.InitializedFlag;
   }
   PostInit();
  }
  
  // Serialization ............................................................
  
  void Cfx.IPersistable.Serialize(bool saving, Cfx.IPersistBase pb) {
   pb.Serialize("Url", ref url);
   pb.Serialize("Target", ref target);
   pb.Serialize("PostBackUrl", ref postBackUrl);
   pb.Serialize("OnMouseOver", ref onMouseOver);
   pb.Serialize("OnMouseOut", ref onMouseOut);
   pb.Serialize("OnClick", ref onClick);
   pb.Serialize("OnMouseDown", ref onMouseDown);
   pb.Serialize("OnMouseUp", ref onMouseUp);
   pb.Serialize("OnContextMenu", ref onContextMenu);
   // In programmatic mode Reload and PostBack are written as separate named bits, and PostBack's
   // default comes from ExplicitPostBackFlag.
   if ((pb.Flags & Cfx.PersistFlags.Programmatic) != 0) {
    uint bits = (uint)flags;
    bits = LayoutHelper.SerializeBit(pb, "Reload", bits, (uint)LinkFlags.ReloadFlag, false, true);
    bits = LayoutHelper.SerializeBit(pb, "PostBack", bits, (uint)LinkFlags.PostBackFlag, !((flags & LinkFlags.ExplicitPostBackFlag) == 0), true);
    flags = (LinkFlags)bits;
    // The URL may have just been loaded, so the macro bit is recomputed from it.
    UpdateScriptingFlag();
   }
   else {
    // Otherwise the whole flag set, including the macro bit, is persisted as one enum value with
    // zero as default and is not recomputed.
    flags = (LinkFlags)pb.Serialize((string)null, (Enum)flags, (Enum)(LinkFlags)0);
   }
  }

  public override string ToString() {
   return "Hyperlink";
  }

  // ILink ....................................................................
  
  string Cfx.ILink.FinalUrl {
   // A null or empty URL is returned as is, without host resolution or macro expansion.
   get {
    if (!String.IsNullOrEmpty(url)) {
     string finalUrl = (host == null) ? url : host.ResolveUrl(url);
     return ExpandMacros(finalUrl);
    }
    else {
     return url;
    }
   }
  }

  internal string GetIdentityKey() {
   return BuildIdentity(this.owner, this.host);
  }

  /// <summary>
  /// Gives an empty string without an owner, otherwise the owner's final URL; with a host and an
  /// owner index it is prefixed, e.g. extension index 1 and "a.htm" give "E,1,a.htm".
  /// </summary>
  internal static string BuildIdentity(Cfx.IUIObject property, Cfx.ILinkHost host) {
   if (property == null) {
    return String.Empty;
   }
   string identity = property.GetString(UIString.FinalUrl);
   object index = property.GetValue(UIValue.Index);
   if (host != null && index != null) {
    identity = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'E', host.GetExtensionIndex(index), identity);
   }
   return identity;
  }

  bool Cfx.ILink.IsEmpty {
   get {
    // Only a null URL counts as absent here, and post-back counts only when attached; target,
    // Reload and postBackUrl are ignored.
    return 
     url == null &&
     !CanPostBack &&
     String.IsNullOrEmpty(onMouseOver) &&
     String.IsNullOrEmpty(onMouseOut) &&
     String.IsNullOrEmpty(onClick) &&
     String.IsNullOrEmpty(onMouseDown) &&
     String.IsNullOrEmpty(onMouseUp) &&
     String.IsNullOrEmpty(onContextMenu)
     ;
   }
  }

  bool Cfx.ILink.PostBack {
   get {
    return String.IsNullOrEmpty(url) && PostBack;
   }
  }
  
  private bool CanPostBack {
   get {
    return owner != null && host != null && PostBack;
   }
  }

  /// <summary>
  /// True when some '%' is followed by a non-digit: "a%20b" finds '%' followed by '2', resumes past
  /// it, finds no other '%' and returns false, while "x%Px" returns true.
  /// </summary>
  private static bool IsScripting(string url) {
   if (url == null) {
    return false;
   }
   for (int i = 0; i < url.Length; i++) {
    i = url.IndexOf('%', i);
    if (i < 0) {
     return false;
    }
    if (i + 1 < url.Length && !Char.IsDigit(url[i + 1])) {
     return true;
    }
   }
   return false;
  }

  private void UpdateScriptingFlag() {
   // Clearing first lets a URL without macros drop a bit left by an earlier URL.
   flags &= (~LinkFlags.ExpandMacrosFlag);
   if (IsScripting(url)) {
    flags |= LinkFlags.ExpandMacrosFlag;
   }
  }

  /// <summary>
  /// Only ever sets HasUrls to true; it never resets it.
  /// </summary>
  private void PostInit() {
   if (host != null && (url != null || postBackUrl != null)) {
    host.HasUrls = true;
   }
  }
  
  // ..........................................................................

  internal Link WithContext(Cfx.IUIObject owner, Cfx.ILinkHost host) {
   // A shallow copy: strings and flags carry over and only owner and host change, so the shared
   // instance stays unattached.
   Link link = (Link)this.MemberwiseClone();
   link.owner = owner;
   link.host = host;
   return link;
  }

  internal string ExpandMacros(string blueprint) {
   if (owner == null || host == null || (flags & LinkFlags.ExpandMacrosFlag) == 0) {
    return blueprint;
   }
   return host.ExpandMacros(blueprint, owner);
  }

  // ..........................................................................
  
  internal static Link Load(Cfx.IPersistBase pb, Object val) {
   // Reads or writes the link as a "Link" object through the persister and casts the result.
   return (Link)pb.Serialize("Link", val, "Link", Cfx.ObjFlags.None);
  }

  // Properties ...............................................................
  
  [DefaultValue(null)]
  [EldevexDescription("Link.Url")]
  [NotifyParentProperty(true)]
  public string Url { 
   get {
    return url;
   }
   set {
    // Recomputes the macro bit and may mark the host as having URLs.
    url = value;
    UpdateScriptingFlag();
    PostInit();
   }
  }

  [DefaultValue(null)]
  [NotifyParentProperty(true)]
  [EldevexDescription("Link.Target")]
  public string Target {
   get {return target;}
   set {target = value;}
  }
  
  [DefaultValue(false)]
  [EldevexDescription("Link.Reload")]
  [NotifyParentProperty(true)]
  public bool Reload {
   get {
    return ((flags & LinkFlags.ReloadFlag) != 0);
   }
   set {
    if (value) {
     flags |= LinkFlags.ReloadFlag;
    }
    else {
     flags &= ~LinkFlags.ReloadFlag;
    }
   }
  }

  [NotifyParentProperty(true)]
  [EldevexDescription("Link.PostBack")]
  public bool PostBack { 
   get {
    return ((flags & LinkFlags.PostBackFlag) != 0);
   }
   set {
    if (value) {
     flags |= LinkFlags.PostBackFlag;
    }
    else {
     flags &= ~LinkFlags.PostBackFlag;
    }
   }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool ShouldSerializePostBack() {
   // Serialized only when PostBack differs from the default recorded by ExplicitPostBackFlag,
   // since the property has no DefaultValue.
   return ((flags & LinkFlags.ExplicitPostBackFlag) != 0) != PostBack;
  }

  // Data .....................................................................
  
  string url;  // Url to put into the HREF attribute   
  /// <summary>
  /// Bit set of LinkFlags; besides Reload and PostBack it caches whether the URL needs macro
  /// expansion.
  /// </summary>
  LinkFlags flags;
  Cfx.IUIObject owner; // owner of this link
  string target;
  Cfx.ILinkHost host;
  string postBackUrl;
  string onMouseOver;
  string onMouseOut;
  string onClick;
  string onMouseDown;
  string onMouseUp;
  string onContextMenu;
  
  [Flags]
  private enum LinkFlags {
   PostBackFlag = 0x0001, 
   ExpandMacrosFlag = 0x0002, 
   ReloadFlag = 0x0004, 
   ExplicitPostBackFlag = 0x0008,
   InitializedFlag = 0x0010,
  }

  /// <summary>
  /// Declared as const chars, so they can serve as switch case labels.
  /// </summary>
  internal static class MacroTokens {
   public const char PageToken = 'P';   
   public const char XToken = 'X'; 
   public const char YToken = 'Y'; 
   public const char BoundsToken = 'B';
   public const char TextToken = 'T';
   public const char GridToken = 'G';   
   public const char SeriesToken = 'S'; 
   public const char DataToken = 'D';
   public const char SmallSToken = 's';
   public const char EndToken = 'E';
   public const char SmallTToken = 't';
  }

  internal static class MacroCodes {
   public const char ContextCode = 'C';
   public const char PostBackCode = 'P';
   public const char AnchorCode = 'A';
   public const char UrlCode = 'U';
   public const char HoverCode = 'H';
  }
 }
}
