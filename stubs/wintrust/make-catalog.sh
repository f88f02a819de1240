#!/bin/sh
# Writes a catalog in the wintrust stand-in's plain format (see the top of wintrust.c): one line
# "SHA256 <hex digest> <file name>" per file, names without their folder, as the update manager
# looks members up by file name.
# Usage: make-catalog.sh <catalog to write> <file>...
set -eu
cat=$1
shift
tmp=$cat.tmp
echo "# wintrust stand-in catalog: SHA256 <digest> <file name>" > "$tmp"
for f in "$@"; do
    printf 'SHA256 %s %s\n' "$(sha256sum < "$f" | cut -d' ' -f1)" "$(basename "$f")" >> "$tmp"
done
mv -f "$tmp" "$cat"
