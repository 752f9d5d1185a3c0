#!/usr/bin/env bash
# Arranca FendaLia con los sustitutos de los servidores (stubs/Servicios) y del Explorador de Windows
# (stubs/explorer.exe). Compila si hace falta; al terminar el programa detiene los sustitutos.
set -euo pipefail
REPO="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
cd "$REPO"
EXE=src/bin/Debug/net48/FendaLia.exe
SRV=stubs/Servicios/bin/Debug/net48/Servicios.exe

# Compila cuando falta un ejecutable o hay fuentes más nuevas que FendaLia.exe.
if [ ! -f "$EXE" ] || [ ! -f "$SRV" ] || \
   [ -n "$(find src GarvelixCore stubs -type f -newer "$EXE" -not -path '*/bin/*' -not -path '*/obj/*' -print -quit)" ]; then
  dotnet build FendaLia.sln -v q
  touch "$EXE"
fi

responde() { (exec 3<>/dev/tcp/127.0.0.1/8701) 2>/dev/null; }
SRV_PID=""
if responde; then
  echo "start.sh: ya hay un servicio en 127.0.0.1:8701; se usa ese." >&2
else
  mono "$SRV" "$REPO/.servicios" &
  SRV_PID=$!
  trap '[ -n "$SRV_PID" ] && kill "$SRV_PID" 2>/dev/null || true' EXIT
  trap 'exit 130' INT TERM
  listo=0
  for _ in $(seq 1 100); do
    if responde; then listo=1; break; fi
    kill -0 "$SRV_PID" 2>/dev/null || break
    sleep 0.2
  done
  [ "$listo" = 1 ] || { echo "start.sh: los servicios sustitutos no responden en 127.0.0.1:8701" >&2; exit 1; }
fi

export PATH="$REPO/stubs:$PATH" MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  xvfb-run -a mono "$EXE" "$@"
else
  mono "$EXE" "$@"
fi
