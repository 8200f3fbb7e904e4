#!/bin/bash
# Builds everything, starts the local INN news server (tests/inn.sh) and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build NewsLook.slnx -c Release -nr:false -p:UseSharedCompilation=false -v q -clp:NoSummary
bash tests/inn.sh install >/dev/null
bash tests/inn.sh configure
bash tests/inn.sh reset
scratch=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=relay.example -addext subjectAltName=DNS:relay.example \
  -keyout "$scratch/relay.key" -out "$scratch/relay.pem" 2>/dev/null   # the evveno relay stand-in's certificate (HTTPS)
dotnet stubs/SoapServer/bin/Release/net10.0/SoapServer.dll --urls "http://127.0.0.1:11180;https://127.0.0.1:11443" --RelayEndpoint 127.0.0.1:11443 \
  --Kestrel:Certificates:Default:Path "$scratch/relay.pem" --Kestrel:Certificates:Default:KeyPath "$scratch/relay.key" \
  --NntpHost 127.0.0.1 --NntpPort 11119 --LatestVersion 9.9.9.9 >/dev/null &
soap=$!
trap 'kill $soap; bash tests/inn.sh stop' EXIT
for _ in $(seq 100); do curl -sf -o /dev/null http://127.0.0.1:11180/NewsLookNews.asmx?wsdl && break; sleep 0.1; done
export http_proxy=http://127.0.0.1:11180   # the evveno relay's fixed address (relay.example) reaches the stand-in through the proxy
export XDG_CONFIG_HOME=$scratch/config XDG_DATA_HOME=$scratch/data XDG_CACHE_HOME=$scratch/cache
mkdir -p "$XDG_CONFIG_HOME" "$XDG_DATA_HOME" "$XDG_CACHE_HOME"
cert-sync --quiet --user /etc/news/cert.pem   # the NNTPS test port's self-signed certificate, trusted for this run only
cert-sync --quiet --user "$scratch/relay.pem"   # and the relay stand-in's
xunit=$(dotnet msbuild tests/NewsLook.Tests/NewsLook.Tests.csproj -getProperty:XunitConsole48Path)
set +e
xvfb-run -a mono "$xunit" tests/NewsLook.Tests/bin/Release/net48/NewsLook.Tests.dll -nologo -parallel none "$@" | tee "$scratch/out.txt"
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$scratch/out.txt" | { read -r total errors failed; echo "$((total - failed)) passed, $failed failed"; }
exit $rc
