#!/bin/sh
# Makes an example update folder for TableInstaller: the stand-ins, the installer itself, the two
# button images (drawn here, as small PNGs) and graphics/buttons/. Usage: make-update.sh DIR
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1/graphics/buttons"
cp "$here"/bin/*.exe "$here"/../src/TableInstaller/bin/Debug/net48/*.exe "$here"/../src/TableInstaller/bin/Debug/net48/*.dll "$1/"
python3 - "$1" <<'PY'
import struct, sys, zlib
def png(path, rgb):
    chunk = lambda kind, data: struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    rows = b"".join(b"\0" + bytes(rgb) * 16 for _ in range(16))
    open(path, "wb").write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 16, 16, 8, 2, 0, 0, 0))
                           + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))
png(sys.argv[1] + "/youtube.png", (255, 0, 0))
png(sys.argv[1] + "/facebookButton.png", (59, 89, 152))
PY
