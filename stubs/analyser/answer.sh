#!/bin/bash
# Part of the analyser stand-in (analyser.sh): the analyser's end of the serial link. It reads the
# program's commands a line each, skips the empty line that follows each one, and answers each
# with one line; XRECS answers with every record of the records file, one a line.
records=$1
while IFS= read -r line; do
    case "${line%$'\r'}" in
        IDENT) echo "QA-ESIII,V1.00" ;;
        SN) echo "QAE3-0001" ;;
        REMOTE) echo "REMOTE" ;;
        QRECS) grep -c . "$records" ;;
        XRECS) grep . "$records" ;;
    esac
done
