#!/bin/bash
# Makes, once, a local certificate authority and a certificate for DNS:localhost signed by it, for
# the stand-in service (stubs/server), and makes the current user's Mono trust that authority.
# Usage: make-cert.sh [DIR]   (default stubs/server/data/cert). Running it again changes nothing
# but renews Mono's trust of the same authority.
# Writes DIR/ca.crt, ca.key, server.crt, server.key. Mono does not match IP addresses in
# subjectAltName, so the certificate names only DNS:localhost. cert-sync --user writes
# $HOME/.config/.mono/new-certs/Trust/ (certmgr -add does not make the TLS layer trust it). Each
# authority gets a name of its own: cert-sync files them by subject, and a new authority with an
# old one's name was seen to leave neither trusted.
set -e
dir="${1:-$(cd "$(dirname "$0")" && pwd)/server/data/cert}"
mkdir -p "$dir"
cd "$dir"
if [ ! -s ca.crt ] || [ ! -s ca.key ]; then
    rm -f server.crt server.key
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
        -subj "/CN=Stand-in service test CA $(date +%Y%m%d%H%M%S)-$RANDOM" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
fi
if [ ! -s server.crt ] || [ ! -s server.key ]; then
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
    printf '%s\n' "subjectAltName=DNS:localhost" "basicConstraints=CA:FALSE" \
        "keyUsage=critical,digitalSignature,keyEncipherment" "extendedKeyUsage=serverAuth" > server.ext
    openssl x509 -req -sha256 -days 825 -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial \
        -extfile server.ext -out server.crt 2>/dev/null
    rm -f server.csr server.ext ca.srl
fi
chmod 600 ca.key server.key
cert-sync --quiet --user ca.crt
body="$(sed -n 2p ca.crt)"
if ! grep -qF -- "$body" "$HOME"/.config/.mono/new-certs/Trust/* 2>/dev/null; then
    echo "make-cert.sh: Mono does not trust $dir/ca.crt after cert-sync" >&2
    exit 1
fi
echo "certificate: $dir/server.crt (trusted by Mono for user $(id -un))"
