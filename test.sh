#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs the tests under Mono in a temporary HOME
# (Mono keeps its registry and certificate stores there) with the test certificates made into it,
# under Xvfb when there is no display.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build LordeNix.slnx -nologo -v q -clp:ErrorsOnly
runner=$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
export HOME=$(mktemp -d) MONO_IOMAP=all
bash stubs/make-certs.sh "$HOME"
run=(timeout 1200 mono "$runner" tests/LordeNix.Tests/bin/Debug/net48/LordeNix.Tests.dll -noappdomain -parallel none "$@")
if [ -z "${DISPLAY:-}" ]; then xvfb-run -a "${run[@]}"; else "${run[@]}"; fi
