#!/usr/bin/env bash
# Stand-in for the PC/SC reader hardware: builds the VeldaNix reader driver (ifd_veldanix_sim.c)
# and starts Debian's pcscd with three simulated readers, "VeldaNix Sim SpringProx",
# "VeldaNix Sim SpringCore" and "VeldaNix Sim NFC". Their registers are in $DIR/<name>.regs. A card
# lies on a reader while $DIR/<name>.card exists; the NFC reader starts with a blank NTAG-like tag
# (UID 04A1B2C3D4E5F6, 231 pages, formatted) unless $DIR/nfc.card is already there.
# Usage: bash stubs/PcscReader/start-pcscd.sh [DIR]   (default DIR=/tmp/veldanix-pcsc); needs root.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${1:-/tmp/veldanix-pcsc}"
mkdir -p "$dir/conf"
# one copy of the driver per reader: pcscd gives both the same Lun
gcc -shared -fPIC -O2 -I/usr/include/PCSC -o "$dir/libifd_veldanix_prox.so" "$here/ifd_veldanix_sim.c"
cp "$dir/libifd_veldanix_prox.so" "$dir/libifd_veldanix_core.so"
cp "$dir/libifd_veldanix_prox.so" "$dir/libifd_veldanix_nfc.so"
touch "$dir/springprox" "$dir/springcore" "$dir/nfc"
if [ ! -f "$dir/nfc.card" ]; then
    { printf '04A1B2%02X\nC3D4E5F6\n%02X480000\nE1106D00\n0300FE00\n' $((0x88^0x04^0xA1^0xB2)) $((0xC3^0xD4^0xE5^0xF6))
      for i in $(seq 5 230); do echo 00000000; done; } > "$dir/nfc.card"
fi
cat > "$dir/conf/veldanix-sim" <<CONF
FRIENDLYNAME "VeldaNix Sim SpringProx"
DEVICENAME $dir/springprox
LIBPATH $dir/libifd_veldanix_prox.so

FRIENDLYNAME "VeldaNix Sim SpringCore"
DEVICENAME $dir/springcore
LIBPATH $dir/libifd_veldanix_core.so

FRIENDLYNAME "VeldaNix Sim NFC"
DEVICENAME $dir/nfc
LIBPATH $dir/libifd_veldanix_nfc.so
CONF
# stop an earlier copy started by this script
if [ -f "$dir/pcscd.pid" ] && kill -0 "$(cat "$dir/pcscd.pid")" 2>/dev/null; then
    kill "$(cat "$dir/pcscd.pid")"; sleep 1
fi
mkdir -p /run/pcscd
rm -f /run/pcscd/pcscd.comm
nohup pcscd -f -c "$dir/conf" > "$dir/pcscd.log" 2>&1 &
echo $! > "$dir/pcscd.pid"
sleep 1
echo "pcscd started (pid $(cat "$dir/pcscd.pid")), readers: VeldaNix Sim SpringProx, VeldaNix Sim SpringCore, VeldaNix Sim NFC"
