#!/bin/bash
# Makes the test certificates (stand-ins for a real CA, users, TSA and GOST token) into the home folder HOME_DIR.
# Usage: stubs/make-certs.sh HOME_DIR   (StandIns.exe is taken from $STANDINS, else stubs/StandIns/bin/Debug/net48/)
# HOME_DIR is a test home: an unfinished earlier run is cleared with its Mono certificate store and token.
set -e
export HOME="$(cd "$1" && pwd)"
STANDINS="${STANDINS:-$(cd "$(dirname "$0")" && pwd)/StandIns/bin/Debug/net48/StandIns.exe}"
T="$HOME/lordenix-test"
[ -f "$T/done" ] && exit 0
rm -rf "$T" "$HOME/.config/.mono/certs" "$HOME/.config/.mono/keypairs" "$HOME/.lordenix-token"
mkdir -p "$T/db"
cd "$T"
exec 3>&2 >make-certs.log 2>&1
trap 'echo "make-certs.sh failed, see $T/make-certs.log" >&3' ERR

cat > ca.cnf <<'CNF'
[ca]
default_ca = ca_default
[ca_default]
database = db/index.txt
crlnumber = db/crlnumber
default_md = sha256
default_crl_days = 3650
crl_extensions = crl_ext
[crl_ext]
authorityKeyIdentifier = keyid:always
[v3_ca]
basicConstraints = critical,CA:true
keyUsage = critical,keyCertSign,cRLSign
subjectKeyIdentifier = hash
[v3_user]
basicConstraints = CA:false
keyUsage = critical,digitalSignature,nonRepudiation,keyEncipherment,dataEncipherment
extendedKeyUsage = emailProtection,clientAuth
subjectKeyIdentifier = hash
authorityKeyIdentifier = keyid
[v3_tsa]
basicConstraints = CA:false
keyUsage = critical,digitalSignature,nonRepudiation
extendedKeyUsage = critical,timeStamping
subjectKeyIdentifier = hash
authorityKeyIdentifier = keyid
CNF
touch db/index.txt
echo 01 > db/crlnumber

openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 3650 -subj "/O=LordeNix Test/CN=LordeNix Test CA" -config ca.cnf -extensions v3_ca
openssl x509 -in ca.pem -outform DER -out ca.cer
openssl ca -batch -config ca.cnf -gencrl -keyfile ca.key -cert ca.pem -out ca.crl.pem
openssl crl -in ca.crl.pem -outform DER -out ca.crl

# Mono's certificate store loses an RSA key whose private exponent or a CRT value starts with a
# zero byte (a few keys in a hundred): such a key is made again.
fullkey()
{
    while openssl genrsa -out "$1" 2048 && openssl rsa -in "$1" -traditional -outform DER | openssl asn1parse -inform DER \
        | sed -nE 's/.* l= *([0-9]+) prim: INTEGER.*/\1/p' | sed -n '4,9p' | awk '(NR == 1 && $1 < 256) || (NR > 1 && $1 < 128) { short = 1 } END { exit !short }'
    do :; done
}

# NAME "CN" EXTENSIONS SERIAL
issue()
{
    fullkey "$1.key"
    openssl req -new -key "$1.key" -out "$1.csr" -subj "/O=LordeNix Test/CN=$2"
    openssl x509 -req -in "$1.csr" -CA ca.pem -CAkey ca.key -set_serial "$4" -days 3650 -sha256 -extfile ca.cnf -extensions "$3" -out "$1.pem"
    openssl x509 -in "$1.pem" -outform DER -out "$1.cer"
}
issue user1 "Test User One" v3_user 101
issue user2 "Test User Two" v3_user 102
issue tsa "LordeNix Test TSA" v3_tsa 103

for u in user1 user2
do
    openssl pkcs12 -export -legacy -in "$u.pem" -inkey "$u.key" -name "$u" -passout pass:test -out "$u.pfx"
    certmgr -add -c -p test My "$u.pfx"
    certmgr -add -c AddressBook "$u.cer"
done
certmgr -add -c Trust ca.cer
cp ca.crl "$HOME/.config/.mono/certs/Trust/lordenix-test-ca.crl"

mono "$STANDINS" gost-token "$HOME/.lordenix-token" 1234 4C4E0001
rm -f ./*.csr
touch done
