#!/bin/bash
# Stand-in for the TorlaNor LDAP server: Debian's real slapd on 127.0.0.1:3890, one mdb database
# holding the whole tree (suffix ""), loaded afresh from sample.ldif at every start.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=${TMPDIR:-/tmp}/torlanor-slapd
if [ -f "$run/slapd.pid" ]; then
    pid=$(cat "$run/slapd.pid")
    kill "$pid" 2>/dev/null || true
    while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
fi
rm -rf "$run"
mkdir -p "$run/db"
cat > "$run/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $here/torlanor.schema
modulepath /usr/lib/ldap
moduleload back_mdb
pidfile $run/slapd.pid
access to attrs=userPassword by anonymous auth by * none
access to * by * read
database mdb
suffix ""
rootdn "cn=manager"
rootpw "<LDAP_MANAGER_PASSWORD>"
directory $run/db
CONF
slapadd -q -f "$run/slapd.conf" -l "$here/sample.ldif"
slapd -f "$run/slapd.conf" -h "ldap://127.0.0.1:3890/"
for i in $(seq 50); do
    ldapsearch -x -H ldap://127.0.0.1:3890/ -b "" -s base >/dev/null 2>&1 && exit 0
    sleep 0.2
done
echo "slapd did not answer on 127.0.0.1:3890" >&2
exit 1
