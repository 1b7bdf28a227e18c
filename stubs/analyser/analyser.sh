#!/bin/bash
# Stand-in for the QA-ESIII analyser, a device that is not rebuilt here. It lists a serial port
# under SERIALCOMM in Mono's registry (MONO_REGISTRY_PATH, else ./registry): a Bluetooth link
# (\Device\BthModem0, COM4) or the serial cable (\Device\Serial0, COM3). It makes that COMn name in
# the current folder a pseudo-terminal, where answer.sh answers the program from a records file.
# Usage, from the folder the program starts in: stubs/analyser/analyser.sh bluetooth|cable RECORDS
# It runs until stopped (Ctrl-C or kill), then takes its port off the list.
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
    bluetooth) port=COM4 device='\Device\BthModem0' ;;
    cable) port=COM3 device='\Device\Serial0' ;;
    *) echo "usage: $0 bluetooth|cable RECORDS" >&2; exit 2 ;;
esac
records=$(realpath "$2") || exit 2
key="${MONO_REGISTRY_PATH:-$PWD/registry}/LocalMachine/hardware/devicemap/serialcomm"
mkdir -p "$key"
others() { grep -s '<value ' "$key/values.xml" | grep -v ">$port<"; }
save() { { echo '<values>'; cat; echo '</values>'; } > "$key/values.xml.$port" && mv "$key/values.xml.$port" "$key/values.xml"; }
{ others; echo "<value name=\"$device\" type=\"string\">$port</value>"; } | save
socat PTY,link="$port",raw,echo=0 EXEC:"$here/answer.sh $records" &
trap 'kill $!; wait; others | save' EXIT
trap exit INT TERM
wait
