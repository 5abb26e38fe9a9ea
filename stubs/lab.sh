#!/usr/bin/env bash
# The lab network and its stand-ins (run as root):
#   two network namespaces joined by a veth pair, the PC (10.200.0.1/24, default route on the
#   veth) and the device (10.200.0.2/24); the device stand-in (device.py) in the device namespace,
#   with its serial line at $LAB/ttyDevice (a pseudo-terminal; the program and the tests get the
#   modem-signal stand-in libserialline.so preloaded, so that Mono's SerialPort opens it);
#   the firmware FTP server (Debian's python3-pyftpdlib) on 127.0.0.1:2121 in the PC namespace,
#   serving firmware/ with images made at start. Nothing is sent on the machine's interfaces.
#
#   lab.sh up | down        bring the lab up or take it down
#   lab.sh test             build, bring the lab up, run every test in the PC namespace (under
#                           Xvfb, for the dialogs' tests), take it down
#   lab.sh run              build, bring the lab up, start the program under Xvfb in the PC namespace
set -u
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
LAB=${SSM_LAB:-/tmp/ssm-lab}
PC=ssm-pc
DEV=ssm-dev
PC_IP=10.200.0.1
DEV_IP=10.200.0.2
FTP_PORT=2121

down() {
    for pid in "$LAB"/*.pid; do
        [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null
        rm -f "$pid"
    done
    rm -f "$LAB/ttyDevice"
    ip netns del $PC 2>/dev/null
    ip netns del $DEV 2>/dev/null
    return 0
}

firmware() {   # name version: an image of random bytes and its description with its md5
    head -c 5000 /dev/urandom > "$LAB/ftp/firmware/$1.sfb"
    printf '[Firmware_Info]\nversion=%s\ndate=2026-12-01\ndescription=Lab firmware %s\nmd5sum=%s\n' \
        "$2" "$2" "$(md5sum < "$LAB/ftp/firmware/$1.sfb" | cut -c1-32)" > "$LAB/ftp/firmware/$1.sfi"
}

up() {
    down
    mkdir -p "$LAB/ftp/firmware"
    rm -f "$LAB"/received_*.bin "$LAB"/ftp/firmware/*
    ip netns add $PC && ip netns add $DEV || return 1
    ip link add ssm-pc0 type veth peer name ssm-dev0
    ip link set ssm-pc0 netns $PC
    ip link set ssm-dev0 netns $DEV
    ip -n $PC addr add $PC_IP/24 dev ssm-pc0
    ip -n $DEV addr add $DEV_IP/24 dev ssm-dev0
    for ns in $PC $DEV; do ip -n $ns link set lo up; done
    ip -n $PC link set ssm-pc0 up
    ip -n $DEV link set ssm-dev0 up
    ip -n $PC route add default dev ssm-pc0
    firmware SDS_1_1_0 1.1.0
    firmware SDS_1_2_0 1.2.0
    ip netns exec $DEV python3 "$here/device.py" --out "$LAB" > "$LAB/device.log" 2>&1 &
    echo $! > "$LAB/device.pid"
    ip netns exec $PC /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p $FTP_PORT -u ssm -P ssm \
        -d "$LAB/ftp" > "$LAB/ftp.log" 2>&1 &
    echo $! > "$LAB/ftp.pid"
    for i in $(seq 50); do
        grep -q listening "$LAB/device.log" 2>/dev/null && ip netns exec $PC bash -c "echo > /dev/tcp/127.0.0.1/$FTP_PORT" 2>/dev/null && return 0
        sleep 0.2
    done
    echo "lab did not come up" >&2
    return 1
}

in_pc() {
    ip netns exec $PC env MONO_IOMAP=all SSM_LAB="$LAB" SSM_DEVICE_IP=$DEV_IP \
        LD_PRELOAD="$root/src/bin/Debug/net48/libserialline.so" "$@"
}

case "${1:-}" in
    up) up ;;
    down) down ;;
    test)
        dotnet build "$root/tests/SerialServerManager.Tests/SerialServerManager.Tests.csproj" || exit 1
        runner="$(dotnet nuget locals global-packages -l | sed "s/^[^:]*: *//")/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
        up || { down; exit 1; }
        mkdir -p "$LAB/home"
        in_pc env HOME="$LAB/home" LD_LIBRARY_PATH="$root/src/bin/Debug/net48" \
            xvfb-run -a -s "-screen 0 1280x900x24" mono "$runner" \
            "$root/tests/SerialServerManager.Tests/bin/Debug/net48/SerialServerManager.Tests.dll" -noshadow
        rc=$?
        down
        exit $rc ;;
    run)
        dotnet build "$root/src/SerialServerManager.csproj" || exit 1
        up || { down; exit 1; }
        cd "$root/src/bin/Debug/net48"
        if [ -n "${DISPLAY:-}" ]; then in_pc mono SerialServerManager.exe
        else in_pc xvfb-run -a -s "-screen 0 1280x900x24" mono SerialServerManager.exe; fi
        down ;;
    *) sed -n '2,12p' "$0"; exit 2 ;;
esac
