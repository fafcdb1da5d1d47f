#!/usr/bin/env python3
"""Writes the binary resources embedded in DravoTec.WinForms (run from any folder: python3 make_resources.py).

Plain placeholders in the layouts the loading code reads:
  Images/*.png, Res/Check.png     PNG pictures (Chart.GetResourceObject, LogoAdornment.LoadImage, PaintXP.DoCheck)
  Res/ZoomCursor.ico              32x32 cursor (ChartSurface: new Cursor(typeof(ChartSurface), "Res.ZoomCursor.ico"))
  Palettes/*.pal                  palettes (Palette.LoadPalette / GetSubPalettes)
  UI/*.resources                  dialog layouts in the ResourceSetOptimized layout (_ResourceWriteRead.cs)
  Tools.Commands.resources        .resources file: "Commands" (byte[] command table), "Image" (Bitmap strip), "0".."N" texts
The string table CfxStrings is the hand-written CfxStrings.resx beside this script.
"""
import os
import struct
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))


def out(path, data):
    path = os.path.join(HERE, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


# ---------------------------------------------------------------- pictures

class Canvas:
    def __init__(self, w, h, bg=(0, 0, 0, 0)):
        self.w, self.h = w, h
        self.px = [list(bg) for _ in range(w * h)]

    def set(self, x, y, c):
        if 0 <= x < self.w and 0 <= y < self.h:
            self.px[y * self.w + x] = list(c if len(c) == 4 else tuple(c) + (255,))

    def rect(self, x, y, w, h, c):
        for j in range(y, y + h):
            for i in range(x, x + w):
                self.set(i, j, c)

    def frame(self, x, y, w, h, c):
        for i in range(x, x + w):
            self.set(i, y, c)
            self.set(i, y + h - 1, c)
        for j in range(y, y + h):
            self.set(x, j, c)
            self.set(x + w - 1, j, c)

    def disk(self, cx, cy, r, c, ring=None):
        for j in range(self.h):
            for i in range(self.w):
                d = ((i + 0.5 - cx) ** 2 + (j + 0.5 - cy) ** 2) ** 0.5
                if d <= r:
                    self.set(i, j, ring if ring is not None and d > r - 1.5 else c)

    def png(self):
        raw = b"".join(b"\0" + bytes(v for p in self.px[y * self.w:(y + 1) * self.w] for v in p) for y in range(self.h))

        def chunk(t, d):
            return struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d) & 0xffffffff)
        return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", self.w, self.h, 8, 6, 0, 0, 0))
                + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


MAGENTA = (255, 0, 255)
WHITE = (255, 255, 255)
BLACK = (0, 0, 0)


def hue(i, n):
    # plain distinct colours around the colour wheel
    h = (i * 360.0 / n) % 360
    x = 1 - abs((h / 60.0) % 2 - 1)
    r, g, b = [(1, x, 0), (x, 1, 0), (0, 1, x), (0, x, 1), (x, 0, 1), (1, 0, x)][int(h // 60)]
    return (int(40 + 200 * r), int(40 + 200 * g), int(40 + 200 * b))


def bars(cv, x, y, w, h, color):
    # a small bar chart: the chart's own logo
    n = 4
    bw = max(1, w // (2 * n))
    for k in range(n):
        bh = h * (k + 2) // (n + 1)
        cv.rect(x + bw // 2 + k * 2 * bw, y + h - bh, bw, bh, color)


def pictures():
    # Watermark.png: drawn over the plot area (Chart.DrawWatermark)
    cv = Canvas(160, 48)
    cv.frame(0, 0, 160, 48, (128, 128, 128, 255))
    bars(cv, 8, 8, 40, 32, (128, 128, 128, 255))
    cv.rect(56, 20, 96, 8, (128, 128, 128, 255))
    out("Images/Watermark.png", cv.png())

    # Rotate.png: the sphere of the 3D page (radius 55 logical pixels); magenta is made transparent
    cv = Canvas(120, 120, MAGENTA + (255,))
    cv.disk(60, 60, 55, (224, 224, 224), ring=(96, 96, 96))
    for k in range(5, 116):
        cv.set(k, 60, (160, 160, 160))
        cv.set(60, k, (160, 160, 160))
    out("Images/Rotate.png", cv.png())

    # RotateBalls.png: two balls side by side, each Height wide: [0] normal, [1] while dragged
    d = 11
    cv = Canvas(2 * d, d, MAGENTA + (255,))
    cv.disk(d / 2.0, d / 2.0, d / 2.0, (0, 0, 200), ring=(0, 0, 96))
    cv.disk(d + d / 2.0, d / 2.0, d / 2.0, (220, 0, 0), ring=(110, 0, 0))
    out("Images/RotateBalls.png", cv.png())

    # Logo pictures of the development-use banner (LogoAdornment): Logo 82 high, LogoSmall 54 high
    for name, w, h in (("Logo", 120, 82), ("LogoSmall", 80, 54)):
        cv = Canvas(w, h)
        cv.frame(0, 0, w, h, (0, 60, 140, 255))
        bars(cv, 6, 6, w - 12, h - 12, (0, 90, 200, 255))
        out("Images/%s.png" % name, cv.png())
    # DevStudio pictures: white on transparent, tinted to the text colour by LogoAdornment
    for name, w, h in (("DevStudio", 300, 40), ("DevStudioSmall", 200, 28)):
        cv = Canvas(w, h)
        cv.frame(0, 0, w, h, WHITE + (255,))
        for k in range(4):
            cv.rect(8 + k * (w - 16) // 4, h // 3, (w - 16) // 4 - 8, h // 3, WHITE + (255,))
        out("Images/%s.png" % name, cv.png())

    # Res/Check.png: 7x6 cells by SwitchState: [Off] the check mark, [On] the selector arrow
    cv = Canvas(14, 6)
    for x, y in ((0, 2), (1, 3), (2, 4), (3, 3), (4, 2), (5, 1), (6, 0), (0, 3), (1, 4), (2, 5), (3, 4), (4, 3), (5, 2), (6, 1)):
        cv.set(x, y, BLACK)
    for row in range(4):
        for x in range(7 + row, 14 - row):
            cv.set(x, row + 1, BLACK)
    out("Res/Check.png", cv.png())


def cursor():
    # .cur layout (type 2, with the hot spot), 32x32 monochrome: a magnifying glass
    w = h = 32
    inside = set()
    edge = set()
    for y in range(h):
        for x in range(w):
            d = ((x - 12.5) ** 2 + (y - 12.5) ** 2) ** 0.5
            if d <= 9:
                (edge if d > 7 else inside).add((x, y))
    for k in range(7):
        for t in range(3):
            edge.add((19 + k + t, 20 + k))
            edge.add((19 + k + t - 1, 20 + k))
    for k in range(8, 18):       # the plus sign of "zoom in"
        edge.add((k, 12))
        edge.add((12, k))
        inside.discard((k, 12))
        inside.discard((12, k))
    xor_rows = []
    and_rows = []
    for y in range(h - 1, -1, -1):  # DIB rows bottom-up
        xr = 0
        ar = 0
        for x in range(w):
            bit = 1 << (31 - x)
            if (x, y) in edge:
                pass                 # black: AND 0, XOR 0
            elif (x, y) in inside:
                xr |= bit            # white: AND 0, XOR 1
            else:
                ar |= bit            # transparent: AND 1, XOR 0
        xor_rows.append(struct.pack(">I", xr))
        and_rows.append(struct.pack(">I", ar))
    header = struct.pack("<IiiHHIIiiII", 40, w, h * 2, 1, 1, 0, 0, 0, 0, 2, 0)
    colors = struct.pack("<BBBBBBBB", 0, 0, 0, 0, 255, 255, 255, 0)
    image = header + colors + b"".join(xor_rows) + b"".join(and_rows)
    data = struct.pack("<HHH", 0, 2, 1) + struct.pack("<BBBBHHII", w, h, 2, 0, 12, 12, len(image), 6 + 16) + image
    out("Res/ZoomCursor.ico", data)


# ---------------------------------------------------------------- palettes
# Palette.LoadPalette: 49 RGB triplets, then for each sub-palette: one lead byte, its name, '.', 16 series
# colour indexes and 28 element colour indexes (0-48 palette colours, 242-255 system colours).

NUM_COLORS = 49
# one entry per ElementColor value (Source/Core/ElementColor.cs), in its order
ELEMENT_MAP = [254, 252, 254, 250, 252, 249, 251, 255, 251, 254, 251, 254, 254, 249,
               253, 252, 251, 251, 250, 251, 253, 244, 253, 16, 40, 44, 247, 244]


def palette(subs, shift):
    colors = []
    for i in range(16):
        colors.append(hue(i * 7 + shift, 16))                                   # series colours
    for i in range(16):
        r, g, b = hue(i * 7 + shift, 16)
        colors.append(((r + 255) // 2, (g + 255) // 2, (b + 255) // 2))         # light variants
    for i in range(NUM_COLORS - 32):
        v = 255 * i // (NUM_COLORS - 33)
        colors.append((v, v, v))                                                # greys, black to white
    data = bytearray()
    for c in colors:
        data += bytes(c)
    for n, name in enumerate(subs):
        data.append(n + 1)
        data += name.encode("ascii") + b"."
        data += bytes((k + n * 5) % 16 for k in range(16))
        data += bytes(ELEMENT_MAP)
    return bytes(data)


PALETTES = {
    # Chart.InitializePalettes reads the sub-palette names of these six, by position
    "Default": (["Default"], 0),
    "Schemes": (["Basic", "Bright", "Earth", "Ocean"], 3),
    "Schemes2": (["Soft", "Vivid", "Pastel"], 5),
    "DravoTec6": (["Classic", "Contrast", "Modern", "Windows"], 9),
    "Schemes3": (["Forest"], 11),
    "HighContrast": (["HighContrast"], 13),
}


def palettes():
    for name, (subs, shift) in PALETTES.items():
        out("Palettes/%s.pal" % name, palette(subs, shift))


# ---------------------------------------------------------------- ResourceSetOptimized layouts

def s7(s):
    # BinaryWriter.Write(string): 7-bit encoded byte length, then UTF-8
    b = s.encode("utf-8")
    return bytes(enc7(len(b))) + b


def h16(v):
    return struct.pack("<h", v)


ASSEMBLIES = ["mscorlib", "System.Drawing", "System.Windows.Forms"]
TYPES = [(1, "System.Drawing.Size"), (2, "System.Windows.Forms.FormStartPosition"), (0, "System.Boolean")]


def layout(entries):
    """entries: (control, (x, y), (w, h) or None, text or None, {property: (type index, value)})"""
    params = []
    for e in entries:
        for p in e[4]:
            if p not in params:
                params.append(p)
    d = bytearray(h16(len(ASSEMBLIES)))
    for a in ASSEMBLIES:
        d += s7(a)
    d += h16(len(TYPES))
    for asm, t in TYPES:
        d += h16(asm) + s7(t)
    d += h16(len(params))
    for p in params:
        d += s7(p)
    d += h16(len(entries))
    for tab, (name, loc, size, text, typed) in enumerate(entries):
        flags = 4
        if loc:
            flags |= 1
        if size:
            flags |= 2
        if text is not None:
            flags |= 8
        if typed:
            flags |= 64
        d += s7(name) + h16(flags)
        if loc:
            d += h16(loc[0]) + h16(loc[1])
        if size:
            d += h16(size[0]) + h16(size[1])
        d += h16(tab)
        if text is not None:
            d += s7(text)
        if typed:
            d += h16(len(typed))
            for p, (t, v) in typed.items():
                d += h16(t) + h16(params.index(p)) + s7(v)
    return bytes(d)


def c(name, x, y, w, h, text=None, **typed):
    return (name, (x, y), (w, h), text, dict((k, v) for k, v in typed.items()))


LAB, COMBO = (84, 20), (95, 22)

PROPERTY_FRAME = [
    ("$this", None, None, "Properties", {"ClientSize": (0, "436, 396"), "StartPosition": (1, "CenterParent")}),
    c("tabPages", 8, 8, 420, 346),
    c("btnOk", 191, 364, 75, 24, "OK"),
    c("btnCancel", 272, 364, 75, 24, "Cancel"),
    c("btnApply", 353, 364, 75, 24, "Apply"),
]

GENERAL_PAGE = [
    c("groupColors", 8, 8, 195, 110, "Colors"),
    c("lbBackColor", 8, 20, 80, 20, "Background:"),
    c("cbBackColor", 92, 18, 95, 22),
    c("lbInsideColor", 8, 48, 80, 20, "Plot area:"),
    c("cbInsideColor", 92, 46, 95, 22),
    c("lbPalette", 8, 76, 80, 20, "Palette:"),
    c("cbPalette", 92, 74, 95, 22),
    c("groupEffects", 8, 124, 195, 112, "Effects"),
    c("lbAxes", 8, 20, 80, 20, "Axes:"),
    c("cbAxes", 92, 18, 95, 22),
    c("lbStacked", 8, 48, 80, 20, "Stacked:"),
    c("cbStacked", 92, 46, 95, 22),
    c("checkSmooth", 8, 78, 180, 20, "Smooth edges"),
    c("group3D", 211, 8, 190, 264, "3D"),
    c("check3D", 8, 18, 170, 20, "3D view"),
    c("checkRotated", 8, 40, 170, 20, "Rotated"),
    c("checkCluster", 8, 62, 170, 20, "Cluster"),
    c("lbXAngle", 8, 88, 70, 20, "X angle:"),
    c("udXAngle", 80, 86, 60, 22),
    c("lbYAngle", 8, 114, 70, 20, "Y angle:"),
    c("udYAngle", 80, 112, 60, 22),
    c("pictureRotate", 35, 140, 120, 120),
]

SERIES_PAGE = [
    c("lbSeries", 8, 8, 393, 18, "Series"),
    c("lbGallery", 8, 34, 70, 20, "Chart type:"),
    c("cbGallery", 80, 32, 150, 22),
    c("checkPointLabels", 240, 32, 160, 22, "Point labels"),
    c("groupFill", 8, 60, 195, 136, "Fill"),
    c("lbFillColor", 8, 20, 80, 20, "Color:"),
    c("cbFillColor", 92, 18, 95, 22),
    c("lbScheme", 8, 48, 80, 20, "Fill mode:"),
    c("cbScheme", 92, 46, 95, 22),
    c("lbPattern", 8, 76, 80, 20, "Pattern:"),
    c("cbPattern", 92, 74, 95, 22),
    c("lbAlternateColor", 8, 104, 80, 20, "Alt. color:"),
    c("cbAlternateColor", 92, 102, 95, 22),
    c("groupBorder", 211, 60, 190, 136, "Border"),
    c("checkBorder", 8, 16, 170, 20, "Show border"),
    c("lbBorderColor", 8, 40, 76, 20, "Color:"),
    c("cbBorderColor", 88, 38, 94, 22),
    c("lbBorderStyle", 8, 64, 76, 20, "Style:"),
    c("cbBorderStyle", 88, 62, 94, 22),
    c("lbBorderWeight", 8, 88, 76, 20, "Weight:"),
    c("cbBorderWeight", 88, 86, 94, 22),
    c("lbBorderEffect", 8, 112, 76, 20, "Effect:"),
    c("cbBorderEffect", 88, 110, 94, 22),
    c("groupMarker", 8, 202, 195, 100, "Marker"),
    c("lbMarkerShape", 8, 20, 80, 20, "Shape:"),
    c("cbMarkerShape", 92, 18, 95, 22),
    c("lbMarkerSize", 8, 48, 80, 20, "Size:"),
    c("udMarkerSize", 92, 46, 60, 22),
    c("checkUseBorderForLines", 8, 74, 180, 20, "Use border for lines"),
    c("groupBar", 211, 202, 190, 100, "Bar"),
    c("lbGapWidth", 8, 20, 76, 20, "Gap width:"),
    c("udGapWidth", 88, 18, 60, 22),
    c("radioSquare", 8, 46, 84, 20, "Square"),
    c("radioCylinder", 96, 46, 88, 20, "Cylinder"),
    c("radioCone", 8, 70, 84, 20, "Cone"),
]

AXIS_PAGE = [
    c("groupGridlines", 8, 8, 195, 200, "Gridlines"),
    c("checkGridlines", 8, 16, 170, 20, "Show gridlines"),
    c("lbTickmark", 8, 40, 80, 20, "Tick marks:"),
    c("cbTickmark", 92, 38, 95, 22),
    c("lbGridColor", 8, 66, 80, 20, "Color:"),
    c("cbGridColor", 92, 64, 95, 22),
    c("lbGridStyle", 8, 92, 80, 20, "Style:"),
    c("cbGridStyle", 92, 90, 95, 22),
    c("lbGridWeight", 8, 118, 80, 20, "Weight:"),
    c("cbGridWeight", 92, 116, 95, 22),
    c("checkInterlaced", 8, 144, 170, 20, "Interlaced"),
    c("lbInterlacedColor", 8, 170, 80, 20, "Band color:"),
    c("cbInterlacedColor", 92, 168, 95, 22),
    c("groupScale", 211, 8, 190, 200, "Scale"),
    c("lbMin", 8, 20, 76, 20, "Minimum:"),
    c("textMin", 88, 18, 94, 20),
    c("lbMax", 8, 46, 76, 20, "Maximum:"),
    c("textMax", 88, 44, 94, 20),
    c("lbStep", 8, 72, 76, 20, "Step:"),
    c("textStep", 88, 70, 94, 20),
    c("lbDecimals", 8, 98, 76, 20, "Decimals:"),
    c("udDecimals", 88, 96, 60, 22),
    c("lbFormat", 8, 124, 76, 20, "Format:"),
    c("cbFormat", 88, 122, 94, 22),
    c("checkLog", 8, 152, 170, 20, "Logarithmic scale"),
    c("groupLabels", 8, 214, 393, 56, "Labels"),
    c("check2Levels", 8, 22, 160, 20, "Two levels"),
    c("lbLabelAngle", 180, 22, 80, 20, "Angle:"),
    c("cbLabelAngle", 264, 20, 120, 22),
]

DEV_STUDIO_PROMPT = [
    ("$this", None, None, "Chart for development use", {"ClientSize": (0, "360, 216")}),
    c("lbMsg1", 12, 12, 336, 20, "This chart is licensed for development use only."),
    c("lbMsg2", 12, 34, 336, 20, "It is shown here in a development environment."),
    c("lbMsg3", 12, 56, 336, 20, "You can show the chart or get more information"),
    c("lbMsg4", 12, 78, 336, 20, "about licensing it for deployment."),
    c("rbShowChart", 24, 110, 300, 20, "Show the chart"),
    c("rbMoreInfo", 24, 134, 300, 20, "Get more information"),
    c("btOK", 142, 176, 75, 24, "OK"),
]


def layouts():
    for name, entries in (("PropertyFrame", PROPERTY_FRAME), ("GeneralPage", GENERAL_PAGE),
                          ("SeriesPage", SERIES_PAGE), ("AxisPage", AXIS_PAGE),
                          ("DevStudioPrompt", DEV_STUDIO_PROMPT)):
        out("UI/UI.%s.resources" % name, layout(entries))


# ---------------------------------------------------------------- Tools.Commands
# Command table (Command's resource constructor): Int32 count, then per command 4 Int32: image index (-1 none),
# CommandStyles, offset of its sub-command list, sub-command count (negative: virtual list of that many items).
# Sub-command lists hold command indexes (ids relative to the first id), -1 for a separator.

TWO_STATE, GROUP, GROUP_HEAD, SELECTOR, OWNER_DRAW, CHILD_IMAGE, VIRTUAL, SELECTOR_CHILD = 1, 2, 6, 8, 0x20, 0x40, 0x80, 0x400

# index: (text, style, sub-commands or virtual count (int < 0) or parent selector index (SelectorChild), has image)
COMMANDS = {
    0: ("&Open...", 0, None, True),
    1: ("Save &As...", 0, None, True),
    2: ("&Print", 0, None, True),
    3: ("Print...", 0, None, True),
    4: ("Page Set&up...", 0, None, True),
    5: ("&3D", TWO_STATE, None, True),
    6: ("&Rotate", TWO_STATE, None, True),
    7: ("&Cluster", TWO_STATE, None, True),
    8: ("&Zoom", TWO_STATE, None, True),
    9: ("P&roperties...", 0, None, True),
    10: ("&Edit Title", 0, None, True),
    11: ("&Search for Help On...", 0, None, True),
    12: ("&About...", 0, None, True),
    13: ("&Data Editor", TWO_STATE, None, True),
    14: ("&Toolbar", TWO_STATE, None, True),
    15: ("&Menu Bar", TWO_STATE, None, True),
    16: ("&Legend Box", TWO_STATE, None, True),
    17: ("&Copy to Clipboard", 0, [21, 22, 23], True),
    18: ("&Tools", 0, [27, 108, 82, 78, -1, 73, 9], False),
    19: ("Color", VIRTUAL | OWNER_DRAW, -16, False),
    20: ("Separator", 0, None, False),
    21: ("As &Bitmap", 0, None, True),
    22: ("As &Metafile", 0, None, True),
    23: ("&Data", 0, None, True),
    24: ("&Contents", 0, None, True),
    25: ("&Font...", 0, None, True),
    26: ("&Point Labels", TWO_STATE, None, True),
    27: ("&Gallery", SELECTOR | CHILD_IMAGE, list(range(41, 61)), True),
    28: ("&Color", SELECTOR | VIRTUAL | OWNER_DRAW, -16, True),
    29: ("&Text Color", SELECTOR | VIRTUAL | OWNER_DRAW, -16, True),
    30: ("&File", 0, [0, 1, -1, 4, 104, 3], False),
    31: ("&View", 0, [14, 15, 16, 13, -1, 26, 77], False),
    32: ("&Help", 0, [24, 11, -1, 12], False),
    33: ("Series", 0, [27, 28, 26, -1, 106, 107, -1, 9], False),
    34: ("Background", 0, [28, 78, -1, 38, -1, 9], False),
    35: ("Axis", 0, [83, 84, 85, 86, 87, 88, 10, 25, -1, 95], False),
    36: ("Title", 0, [10, 25, 29], False),
    37: ("Bar", 0, [25, 28, 29], False),
    38: ("Tool&bars", 0, [14, 15, 16, 13], False),
    39: ("Grid Line", 0, [10, 25, 29, 28], False),
    40: ("Axis Section", 0, [28, 10, 25], False),
}
for k, name in enumerate(["&Line", "&Bar", "&Area", "&Scatter", "&Pie", "&Curve", "Pa&reto", "S&tep",
                          "&High-Low-Close", "S&urface", "Ra&dar", "C&ube", "D&oughnut", "P&yramid",
                          "Bubbl&e", "&Open-High-Low-Close", "Cand&lestick", "Co&ntour", "Curve Are&a", "&Gantt"]):
    COMMANDS[41 + k] = (name, (GROUP_HEAD if k == 0 else GROUP) | SELECTOR_CHILD, 27, True)
COMMANDS.update({
    61: ("&Not Stacked", GROUP_HEAD | SELECTOR_CHILD, 108, True),
    62: ("&Stacked", GROUP | SELECTOR_CHILD, 108, True),
    63: ("Stacked &100%", GROUP | SELECTOR_CHILD, 108, True),
    64: ("&No Axes", GROUP_HEAD | SELECTOR_CHILD, 82, True),
    65: ("&3D Frame", GROUP | SELECTOR_CHILD, 82, True),
    66: ("&Math Axes", GROUP | SELECTOR_CHILD, 82, True),
    67: ("&Flat Frame", GROUP | SELECTOR_CHILD, 82, True),
    68: ("&Solid", GROUP_HEAD, None, True),
    69: ("&Monochrome", GROUP, None, True),
    70: ("&Pattern", GROUP, None, True),
    71: ("&Gradient", GROUP, None, True),
    72: ("&Color", SELECTOR | VIRTUAL | OWNER_DRAW, -16, True),
    73: ("&Personalized Options", 0, [75, 74, 76], True),
    74: ("&Load", 0, None, True),
    75: ("&Save", 0, None, True),
    76: ("&Restore Defaults", 0, None, True),
    77: ("&Smooth", TWO_STATE, None, True),
    78: ("&Palette", SELECTOR | VIRTUAL | OWNER_DRAW, -10, True),
    79: ("Rotate &Vertically", 0, None, True),
    80: ("Rotate &Horizontally", 0, None, True),
    81: ("3D &View", TWO_STATE, None, True),
    82: ("&Axes", SELECTOR | CHILD_IMAGE, [64, 65, 66, 67], True),
    83: ("&Gridlines", TWO_STATE, None, True),
    84: ("&Interlaced", TWO_STATE, None, True),
    85: ("&Visible", TWO_STATE, None, True),
    86: ("Show &Labels", TWO_STATE, None, True),
    87: ("V&ertical Labels", TWO_STATE, None, True),
    88: ("&Two Levels", TWO_STATE, None, True),
    89: ("&Gridlines", TWO_STATE, None, True),
    90: ("&Interlaced", TWO_STATE, None, True),
    91: ("&Visible", TWO_STATE, None, True),
    92: ("Show &Labels", TWO_STATE, None, True),
    93: ("V&ertical Labels", TWO_STATE, None, True),
    94: ("&Two Levels", TWO_STATE, None, True),
    95: ("Axis &Properties...", 0, None, True),
    96: ("&Gallery", SELECTOR | CHILD_IMAGE, [41, 42, 43, 45], True),
    97: ("&Y Axis Title", TWO_STATE, None, True),
    98: ("&X Axis Title", TWO_STATE, None, True),
    99: ("Dock", 0, [100, 101, 102, 103], False),
    100: ("&Left", GROUP_HEAD, None, True),
    101: ("&Top", GROUP, None, True),
    102: ("&Right", GROUP, None, True),
    103: ("&Bottom", GROUP, None, True),
    104: ("Print Pre&view...", 0, None, True),
    105: ("Show &Text", TWO_STATE, None, True),
    106: ("Bring to &Front", 0, None, True),
    107: ("Send to Bac&k", 0, None, True),
    108: ("&Stacked", SELECTOR | CHILD_IMAGE, [61, 62, 63], True),
    109: ("Scroll &Forward", 0, None, True),
    110: ("Scroll &Back", 0, None, True),
    111: ("Page F&orward", 0, None, True),
    112: ("Page B&ack", 0, None, True),
    113: ("&Zoom", 0, [8, -1, 114, 115, 116, 117], True),
    114: ("100%", 0, None, True),           # each zoom command is handled by its own id (cmd.cs)
    115: ("150%", 0, None, True),
    116: ("200%", 0, None, True),
    117: ("400%", 0, None, True),
    118: ("&Compact", 0, [119, 120, 121, 122, 123, 124], False),
    119: ("&None", GROUP_HEAD, None, True),
    120: ("&Day", GROUP, None, True),
    121: ("&Week", GROUP, None, True),
    122: ("&Month", GROUP, None, True),
    123: ("&Quarter", GROUP, None, True),
    124: ("&Year", GROUP, None, True),
})
COMMAND_COUNT = 125
IMAGE_SIZE = 16     # ICommandCollection.Init(resourceSet, 16, ...) : the cell width; the strip is one cell high


def command_table():
    assert sorted(COMMANDS) == list(range(COMMAND_COUNT))
    table = bytearray(struct.pack("<i", COMMAND_COUNT))
    lists = bytearray()
    list_start = 4 + 16 * COMMAND_COUNT
    images = []
    for i in range(COMMAND_COUNT):
        text, style, subs, has_image = COMMANDS[i]
        icon = -1
        if has_image:
            icon = len(images)
            images.append(i)
        ptr = 0
        count = 0
        if isinstance(subs, int):
            assert subs < 0 or style & SELECTOR_CHILD
            count = subs
        elif subs:
            ptr = list_start + len(lists)
            count = len(subs)
            for s in subs:
                lists += struct.pack("<i", s)
        table += struct.pack("<iiii", icon, style, ptr, count)
    return bytes(table + lists), images


def strip(images):
    cv = Canvas(IMAGE_SIZE * len(images), IMAGE_SIZE)
    for cell, index in enumerate(images):
        x = cell * IMAGE_SIZE
        col = hue(cell * 5, len(images))
        dark = tuple(v // 2 for v in col) + (255,)
        style = COMMANDS[index][1]
        if 41 <= index <= 60:
            bars(cv, x + 1, 2, 14, 13, col + (255,))
            cv.rect(x + 1, 14, 14, 1, dark)
        elif style & TWO_STATE:
            cv.rect(x + 2, 2, 12, 12, col + (255,))
            cv.frame(x + 2, 2, 12, 12, dark)
            cv.rect(x + 5, 5, 6, 6, (255, 255, 255, 255))
        else:
            cv.rect(x + 2, 2, 12, 12, col + (255,))
            cv.frame(x + 2, 2, 12, 12, dark)
    return cv.png()


# .resources (ResourceReader format 2): header, type names, name hashes and positions, names, data
def dotnet_hash(key):
    h = 5381
    for ch in key:
        h = (((h << 5) + h) ^ ord(ch)) & 0xffffffff
    return struct.unpack("<i", struct.pack("<I", h))[0]


def s7u(s):
    b = s.encode("utf-16-le")
    return bytes(enc7(len(b))) + b


def enc7(n):
    pre = bytearray()
    while True:
        if n < 0x80:
            pre.append(n)
            return pre
        pre.append((n & 0x7f) | 0x80)
        n >>= 7


DRAWING = "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"


def bitmap_nrbf(png):
    # BinaryFormatter stream of a System.Drawing.Bitmap: its ISerializable "Data" member holds the PNG bytes
    d = bytearray(b"\x00" + struct.pack("<iiii", 1, -1, 1, 0))
    d += b"\x0c" + struct.pack("<i", 2) + s7(DRAWING)
    d += b"\x05" + struct.pack("<i", 1) + s7("System.Drawing.Bitmap") + struct.pack("<i", 1) + s7("Data")
    d += b"\x07" + b"\x02" + struct.pack("<i", 2)
    d += b"\x09" + struct.pack("<i", 3)
    d += b"\x0f" + struct.pack("<ii", 3, len(png)) + b"\x02" + png
    d += b"\x0b"
    return bytes(d)


def dotnet_resources(items):
    """items: name -> ('string', str) | ('bytes', bytes) | ('bitmap', png)"""
    types = []
    if any(v[0] == "bitmap" for v in items.values()):
        types.append("System.Drawing.Bitmap, " + DRAWING)
    names = sorted(items, key=dotnet_hash)
    data = bytearray()
    offsets = {}
    for n in names:
        kind, v = items[n]
        offsets[n] = len(data)
        if kind == "string":
            data += bytes(enc7(1)) + s7(v)
        elif kind == "bytes":
            data += bytes(enc7(0x20)) + struct.pack("<i", len(v)) + v
        else:
            data += bytes(enc7(0x40 + types.index("System.Drawing.Bitmap, " + DRAWING))) + bitmap_nrbf(v)
    name_section = bytearray()
    positions = []
    for n in names:
        positions.append(len(name_section))
        name_section += s7u(n) + struct.pack("<i", offsets[n])
    reader = s7("System.Resources.ResourceReader, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
    setname = s7("System.Resources.RuntimeResourceSet")
    d = bytearray(struct.pack("<iii", -0x41103532, 1, len(reader) + len(setname)) + reader + setname)
    d += struct.pack("<iii", 2, len(names), len(types))
    for t in types:
        d += s7(t)
    pad = b"PAD"
    k = 0
    while len(d) % 8:
        d.append(pad[k % 3])
        k += 1
    for n in names:
        d += struct.pack("<i", dotnet_hash(n))
    for p in positions:
        d += struct.pack("<i", p)
    data_start = len(d) + 4 + len(name_section)
    d += struct.pack("<i", data_start) + name_section + data
    return bytes(d)


def commands():
    table, images = command_table()
    items = {"Commands": ("bytes", table), "Image": ("bitmap", strip(images))}
    for i in range(COMMAND_COUNT):
        items[str(i)] = ("string", COMMANDS[i][0])
    out("Tools.Commands.resources", dotnet_resources(items))


if __name__ == "__main__":
    pictures()
    cursor()
    palettes()
    layouts()
    commands()
