#!/bin/bash
# Builds everything, starts the local INN news server (tests/inn.sh) and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build NewsLook.slnx -c Release -nr:false -p:UseSharedCompilation=false -v q -clp:NoSummary
bash tests/inn.sh install >/dev/null
bash tests/inn.sh configure
bash tests/inn.sh reset
dotnet stubs/SoapServer/bin/Release/net10.0/SoapServer.dll --urls http://127.0.0.1:11180 --NntpHost 127.0.0.1 --NntpPort 11119 --LatestVersion 9.9.9.9 >/dev/null &
soap=$!
trap 'kill $soap; bash tests/inn.sh stop' EXIT
for _ in $(seq 100); do curl -sf -o /dev/null http://127.0.0.1:11180/NewsLookNews.asmx?wsdl && break; sleep 0.1; done
export http_proxy=http://127.0.0.1:11180   # the evveno relay's fixed address (relay.example) reaches the stand-in through the proxy
scratch=$(mktemp -d)
export XDG_CONFIG_HOME=$scratch/config XDG_DATA_HOME=$scratch/data XDG_CACHE_HOME=$scratch/cache
mkdir -p "$XDG_CONFIG_HOME" "$XDG_DATA_HOME" "$XDG_CACHE_HOME"
cert-sync --quiet --user /etc/news/cert.pem   # the NNTPS test port's self-signed certificate, trusted for this run only
xunit=$(dotnet msbuild tests/NewsLook.Tests/NewsLook.Tests.csproj -getProperty:XunitConsole48Path)
set +e
xvfb-run -a mono "$xunit" tests/NewsLook.Tests/bin/Release/net48/NewsLook.Tests.dll -nologo -parallel none "$@" | tee "$scratch/out.txt"
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$scratch/out.txt" | { read -r total errors failed; echo "$((total - failed)) passed, $failed failed"; }
exit $rc
