#!/usr/bin/env bash
# Installs what the machine lacks, builds the two stand-ins and fills src/Bin with every DLL the site needs.
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}"
fi
dotnet build "$ROOT/stubs/SqlServer" -c Release -o "$ROOT/stubs/SqlServer/bin" -nologo -v q
dotnet build "$ROOT/stubs/DevExpress" -c Release -o "$ROOT/src/Bin" -nologo -v q
rm -rf "$ROOT/src/Bin/x86" "$ROOT/src/Bin/x64" "$ROOT/src/Bin/arm64" "$ROOT"/src/Bin/*.pdb "$ROOT"/src/Bin/*.dylib
