#!/bin/sh
# TEST CERTIFICATES ONLY. Makes the stand-in root CA and the code-signing certificate that the
# wintrust stand-in (wintrust.c) and sign-package.sh use; their private keys are committed beside
# them on purpose. Nothing real trusts them. Run from anywhere; it rewrites the four files here.
set -eu
cd "$(dirname "$0")"
cat > ext.cnf <<'CNF'
[root]
basicConstraints = critical, CA:TRUE
keyUsage = critical, keyCertSign, cRLSign
subjectKeyIdentifier = hash
[signer]
basicConstraints = critical, CA:FALSE
keyUsage = critical, digitalSignature
extendedKeyUsage = codeSigning
subjectKeyIdentifier = hash
authorityKeyIdentifier = keyid
CNF
openssl req -x509 -newkey rsa:2048 -nodes -days 36500 -subj "/CN=Update Manager Stand-in Root CA (test)" \
    -keyout test-root-ca.key -out test-root-ca.pem -config ext.cnf -extensions root
openssl req -new -newkey rsa:2048 -nodes -subj "/L=Zurich/CN=DRAVEVIO Technology Ltd." \
    -keyout test-signer.key -out signer.csr
openssl x509 -req -in signer.csr -CA test-root-ca.pem -CAkey test-root-ca.key -set_serial 2 -days 36500 \
    -extfile ext.cnf -extensions signer -out test-signer.pem
rm -f ext.cnf signer.csr
for f in test-root-ca.pem test-root-ca.key test-signer.pem test-signer.key; do
    { echo "TEST ONLY: made by make-test-certs.sh for the wintrust stand-in; trusted by nothing real."; cat "$f"; } > "$f.tmp"
    mv -f "$f.tmp" "$f"
done
