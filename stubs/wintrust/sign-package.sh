#!/bin/sh
# Signs a package (MSI, PE exe/dll, CAB, ...: whatever osslsigncode supports) with the TEST
# code-signing certificate beside this script (CN=DRAVEVIO Technology Ltd., L=Zurich, issued by the
# stand-in root CA test-root-ca.pem). Test certificates only: see make-test-certs.sh.
# Usage: sign-package.sh <package> [<signed output>]   (no output: the package is signed in place)
set -eu
here=$(dirname "$0")
in=$1
out=${2:-$1}
tmp=$(mktemp "${TMPDIR:-/tmp}/signed.XXXXXX")
rm -f "$tmp"
osslsigncode sign -certs "$here/test-signer.pem" -key "$here/test-signer.key" -h sha256 \
    -n "$(basename "$in")" -in "$in" -out "$tmp" >/dev/null
mv -f "$tmp" "$out"
