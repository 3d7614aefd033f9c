#!/usr/bin/env bash
# Starts the example (the COM client's part) against the stand-ins:
#   ./exemplo.sh <seltaVik.NanoServicos|alleZo.NANO_Class> [calls-file]
# It runs in the current folder, where the fixed C:\Prisarix\... files are written.
source "$(dirname "$0")/ambiente.sh"
trap parar EXIT
preparar
catalogo_erp exemplo "$raiz/exemplo/banco.sql"
mkdir -p 'C:\Prisarix\Cobranca'
xvfb-run -a mono "$raiz/exemplo/bin/Debug/net48/Exemplo.exe" "$@"
