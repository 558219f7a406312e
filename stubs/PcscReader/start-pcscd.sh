#!/usr/bin/env bash
# Stand-in for the PC/SC reader hardware: builds the VeldaNix reader driver (ifd_veldanix_sim.c)
# and starts Debian's pcscd with two simulated readers, "VeldaNix Sim SpringProx" and
# "VeldaNix Sim SpringCore". Their registers are in $DIR/springprox.regs and $DIR/springcore.regs.
# Usage: bash stubs/PcscReader/start-pcscd.sh [DIR]   (default DIR=/tmp/veldanix-pcsc); needs root.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${1:-/tmp/veldanix-pcsc}"
mkdir -p "$dir/conf"
# one copy of the driver per reader: pcscd gives both the same Lun
gcc -shared -fPIC -O2 -I/usr/include/PCSC -o "$dir/libifd_veldanix_prox.so" "$here/ifd_veldanix_sim.c"
cp "$dir/libifd_veldanix_prox.so" "$dir/libifd_veldanix_core.so"
touch "$dir/springprox" "$dir/springcore"
cat > "$dir/conf/veldanix-sim" <<CONF
FRIENDLYNAME "VeldaNix Sim SpringProx"
DEVICENAME $dir/springprox
LIBPATH $dir/libifd_veldanix_prox.so

FRIENDLYNAME "VeldaNix Sim SpringCore"
DEVICENAME $dir/springcore
LIBPATH $dir/libifd_veldanix_core.so
CONF
# stop an earlier copy started by this script
if [ -f "$dir/pcscd.pid" ] && kill -0 "$(cat "$dir/pcscd.pid")" 2>/dev/null; then
    kill "$(cat "$dir/pcscd.pid")"; sleep 1
fi
rm -f /run/pcscd/pcscd.comm
nohup pcscd -f -c "$dir/conf" > "$dir/pcscd.log" 2>&1 &
echo $! > "$dir/pcscd.pid"
sleep 1
echo "pcscd started (pid $(cat "$dir/pcscd.pid")), readers: VeldaNix Sim SpringProx, VeldaNix Sim SpringCore"
