#!/usr/bin/env bash
# Compila toda la solución (net48 con el SDK de dotnet) y corre las pruebas bajo Mono y Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FendaLia.sln -nologo -v q
salida=$(mktemp)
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
