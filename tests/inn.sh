#!/bin/bash
# Local INN (Debian inn2) news server for the tests, on 127.0.0.1. Run as root; no init system needed.
#   tests/inn.sh install|configure|start|stop|reset
# Ports: 11119 anonymous (read, post), 11120 user name and password required, 11563 NNTPS (self-signed certificate).
set -euo pipefail
PORT=${PORT:-11119}; AUTHPORT=${AUTHPORT:-11120}; TLSPORT=${TLSPORT:-11563}
ETC=/etc/news; BIN=/usr/lib/news/bin; SNAP=${SNAP:-/var/tmp/newslook-inn.tar}

setconf() { sed -i -E "s|^#?$1:.*|$1: $2|" $ETC/inn.conf; grep -q "^$1: " $ETC/inn.conf || echo "$1: $2" >> $ETC/inn.conf; }
wait_port() { for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 0.05; done; return 1; }

install() {
  dpkg-query -W -f='${Status}' inn2 2>/dev/null | grep -q 'ok installed' && return 0
  export DEBIAN_FRONTEND=noninteractive
  printf '#!/bin/sh\nexit 101\n' > /usr/sbin/policy-rc.d; chmod +x /usr/sbin/policy-rc.d
  apt-get install -y -q --no-install-recommends inn2 openssl || true   # postinst fails while `hostname -f` has no dot
  setconf domain localdomain
  dpkg --configure -a
}

configure() {
  stop || true
  [ -f "$SNAP.orig" ] || tar -C / -cf "$SNAP.orig" var/lib/news var/spool/news   # as installed, before any article
  rm -rf /var/lib/news /var/spool/news; tar -C / -xpf "$SNAP.orig"
  setconf domain localdomain; setconf pathhost test.invalid; setconf server 127.0.0.1
  setconf bindaddress 127.0.0.1; setconf port $PORT; setconf artcutoff 0
  setconf tlscertfile $ETC/cert.pem; setconf tlskeyfile $ETC/key.pem
  printf 'streaming: true\nmax-connections: 8\n' > $ETC/incoming.conf
  cat > $ETC/readers.conf <<'END'
auth "local" {
    hosts: "localhost, 127.0.0.1, ::1, stdin"
    default: "<local>"
}
access "local" {
    users: "<local>"
    newsgroups: "*"
    access: RPA
}
END
  cat > $ETC/readers-auth.conf <<'END'
auth "pw" {
    hosts: "*"
    auth: "ckpasswd -f /etc/news/readers.passwd"
}
access "pw" {
    users: "testuser"
    newsgroups: "*"
    access: RP
}
END
  echo "testuser:$(openssl passwd -6 secret123)" > $ETC/readers.passwd
  chown root:news $ETC/readers.passwd; chmod 640 $ETC/readers.passwd
  openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout $ETC/key.pem -out $ETC/cert.pem 2>/dev/null
  chown news:news $ETC/key.pem $ETC/cert.pem; chmod 600 $ETC/key.pem
  cat > /var/lib/news/active <<'END'
control 0000000000 0000000001 n
control.cancel 0000000000 0000000001 n
junk 0000000000 0000000001 n
test.alpha 0000000000 0000000001 y
test.beta 0000000000 0000000001 y
test.gamma 0000000000 0000000001 y
test.delta 0000000000 0000000001 y
test.post 0000000000 0000000001 y
test.moderated 0000000000 0000000001 m
END
  chown news:news /var/lib/news/active
  tar -C / -cf "$SNAP" var/lib/news var/spool/news
}

start() {
  /etc/init.d/inn2 start >/dev/null
  wait_port $PORT
  $BIN/nnrpd -D -4 127.0.0.1 -p $TLSPORT -S
  $BIN/nnrpd -D -4 127.0.0.1 -p $AUTHPORT -c readers-auth.conf
  wait_port $TLSPORT; wait_port $AUTHPORT
}

stop() {
  for p in $TLSPORT $AUTHPORT; do f=/run/news/nnrpd-$p.pid; [ -f $f ] && kill "$(cat $f)" 2>/dev/null; rm -f $f; done
  [ -f /run/news/innwatch.pid ] && kill "$(cat /run/news/innwatch.pid)" 2>/dev/null
  rm -f /run/news/innwatch.pid /run/news/LOCK.innwatch
  if [ -f /run/news/innd.pid ]; then
    pid=$(cat /run/news/innd.pid); ctlinnd -t 10 shutdown 'test stop' >/dev/null 2>&1 || kill "$pid" 2>/dev/null || true
    for _ in $(seq 100); do grep -qs '^State:.*[RSD]' /proc/$pid/status || break; sleep 0.05; done
  fi
  rm -f /run/news/innd.pid
  pkill -f "nnrpd -D -4 127.0.0.1" 2>/dev/null || true
  return 0
}

reset() { stop; rm -rf /var/lib/news /var/spool/news; tar -C / -xpf "$SNAP"; rm -f /var/log/news/news*; start; }

"$@"
