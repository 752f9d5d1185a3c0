#!/usr/bin/env bash
# Compila toda la solución (net48 con el SDK de dotnet) y corre las pruebas bajo Mono y Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FendaLia.sln -nologo -v q
salida=$(mktemp)
# Las pruebas usan las carpetas de datos del programa: se respaldan y se devuelven al terminar.
respaldo=$(mktemp -d)
carpetas="/usr/share/GarvelixAppsData ${XDG_DATA_HOME:-$HOME/.local/share}/GarvelixAppsData"
for c in $carpetas; do [ -d "$c" ] && mkdir -p "$respaldo$c" && cp -a "$c/." "$respaldo$c/"; done
restaurar() { for c in $carpetas; do rm -rf "$c"; [ -d "$respaldo$c" ] && mkdir -p "$c" && cp -a "$respaldo$c/." "$c/"; done; rm -rf "$respaldo"; }
trap restaurar EXIT
set +e
MONO_IOMAP=all xvfb-run -a dotnet test FendaLia.sln --no-build -nologo 2>&1 | tee "$salida"
rc=${PIPESTATUS[0]}
set -e
# Resumen en una línea: "N passed, N failed".
pasaron=$(grep -o 'Passed: *[0-9]*' "$salida" | awk '{s+=$2} END {print s+0}')
fallaron=$(grep -o 'Failed: *[0-9]*' "$salida" | awk '{s+=$2} END {print s+0}')
rm -f "$salida"
echo "${pasaron:-0} passed, ${fallaron:-0} failed"
exit $rc
