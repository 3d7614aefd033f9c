#!/usr/bin/env bash
# Builds everything, starts what the tests need and runs them (README: build and test).
source "$(dirname "$0")/ambiente.sh"
trap parar EXIT
preparar
cd "$raiz"
xvfb-run -a dotnet test "$raiz/tests/Testes.csproj" --no-build -nologo
