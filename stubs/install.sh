#!/bin/bash
# Puts the stand-ins for Windows' regedt32.exe and regasm.exe where Mono looks for the installer's
# C:\Windows\... paths (run as root): /Windows/SysWOW64/regedt32.exe and
# /Windows/Microsoft.NET/Framework/v4.0.30319/regasm.exe.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/regedt32" -c Release -o /Windows/SysWOW64/regedt32.stand-in
printf '#!/bin/sh\nexec mono /Windows/SysWOW64/regedt32.stand-in/regedt32.exe "$@"\n' > /Windows/SysWOW64/regedt32.exe
mkdir -p /Windows/Microsoft.NET/Framework/v4.0.30319
cp "$here/regasm.sh" /Windows/Microsoft.NET/Framework/v4.0.30319/regasm.exe
chmod +x /Windows/SysWOW64/regedt32.exe /Windows/Microsoft.NET/Framework/v4.0.30319/regasm.exe
