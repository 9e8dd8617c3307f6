#!/usr/bin/env bash
# Makes the TLS material of the telemetry server stand-in (Program.cs), for test use only, in folder $1:
#   ca.crt      a test CA made here; the client's certificate store is to trust it (cert-sync --user ca.crt)
#   server.pfx  the certificate of telemetry.example, telemetry-test.example, telemetry-dev.example and
#               cloudappconfig.blob.core.windows.net (the cloud config server of 002 Apollo),
#               issued by that CA, with its key (no password)
# The CA's key is deleted once the server certificate is signed, so nothing else can be issued under it.
set -euo pipefail
mkdir -p "$1" && cd "$1"
names="DNS:telemetry.example,DNS:telemetry-test.example,DNS:telemetry-dev.example,DNS:cloudappconfig.blob.core.windows.net"
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 30 -subj "/CN=Telemetry stand-in test CA" 2>/dev/null
openssl req -new -newkey rsa:2048 -nodes -keyout server.key -subj "/CN=telemetry.example" 2>/dev/null |
    openssl x509 -req -CA ca.crt -CAkey ca.key -CAcreateserial -days 30 -out server.crt \
        -extfile <(printf 'subjectAltName=%s\nextendedKeyUsage=serverAuth\n' "$names") 2>/dev/null
# 3DES/SHA-1 protection: the PKCS#12 form that Mono reads.
openssl pkcs12 -export -in server.crt -inkey server.key -certfile ca.crt -out server.pfx -passout pass: \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
rm -f ca.key ca.srl server.key server.crt
