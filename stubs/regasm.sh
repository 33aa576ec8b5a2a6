#!/bin/sh
# Stand-in for Windows' regasm.exe (`regasm "ASSEMBLY"`, or `regasm "ASSEMBLY" /u`): no COM registration,
# it only says which assembly it registers or unregisters, and fails when that file does not exist.
if [ ! -f "$1" ]; then
    echo "regasm stand-in: assembly not found: $1" >&2
    exit 1
fi
if [ "$2" = "/u" ]; then
    echo "regasm stand-in: unregistering $1"
else
    echo "regasm stand-in: registering $1"
fi
