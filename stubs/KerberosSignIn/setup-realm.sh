#!/usr/bin/env bash
# Stand-in for the Windows domain sign-in the web server (008) expects: a throw-away Kerberos realm
# on this machine from Debian's packages (krb5-kdc, krb5-user). A KDC on 127.0.0.1, a keytab for
# HTTP/localhost that the server is pointed at, and one user. Nothing of the server is changed.
#
#   bash stubs/KerberosSignIn/setup-realm.sh      # (re)creates the realm and starts the KDC
#   . "${ADM_KRB5_DIR:-/tmp/adm-krb5}/env.sh"     # KRB5_CONFIG, KRB5_KTNAME for server and curl
#   kinit -k -t "$ADM_KRB5_DIR/user.keytab" admuser   # or: kinit admuser (password: admuser-pass)
set -euo pipefail

DIR="${ADM_KRB5_DIR:-/tmp/adm-krb5}"
REALM="ADM.TEST"
USER_NAME="admuser"
USER_PASS="admuser-pass"

if ! command -v krb5kdc >/dev/null || ! command -v kinit >/dev/null; then
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq krb5-kdc krb5-user krb5-admin-server >/dev/null
fi

mkdir -p "$DIR"
if [ -f "$DIR/krb5kdc.pid" ] && kill -0 "$(cat "$DIR/krb5kdc.pid")" 2>/dev/null; then
    kill "$(cat "$DIR/krb5kdc.pid")"
    sleep 1
fi
rm -f "$DIR"/principal* "$DIR"/*.keytab "$DIR"/krb5kdc.pid "$DIR"/ccache

cat > "$DIR/krb5.conf" <<CONF
[libdefaults]
    default_realm = $REALM
    dns_lookup_kdc = false
    dns_lookup_realm = false
    dns_canonicalize_hostname = false
    rdns = false
    udp_preference_limit = 1

[realms]
    $REALM = {
        kdc = 127.0.0.1:88
        admin_server = 127.0.0.1
    }

[domain_realm]
    localhost = $REALM
    .localhost = $REALM
CONF

cat > "$DIR/kdc.conf" <<CONF
[kdcdefaults]
    kdc_listen = 127.0.0.1:88
    kdc_tcp_listen = 127.0.0.1:88

[realms]
    $REALM = {
        database_name = $DIR/principal
        key_stash_file = $DIR/stash
        acl_file = $DIR/kadm5.acl
        max_life = 10h 0m 0s
        supported_enctypes = aes256-cts-hmac-sha1-96:normal aes128-cts-hmac-sha1-96:normal
    }

[logging]
    kdc = FILE:$DIR/kdc.log
CONF
: > "$DIR/kadm5.acl"

cat > "$DIR/env.sh" <<CONF
export ADM_KRB5_DIR="$DIR"
export KRB5_CONFIG="$DIR/krb5.conf"
export KRB5_KDC_PROFILE="$DIR/kdc.conf"
export KRB5_KTNAME="FILE:$DIR/http.keytab"
export KRB5CCNAME="FILE:$DIR/ccache"
CONF
. "$DIR/env.sh"

kdb5_util create -s -r "$REALM" -P "$(head -c 24 /dev/urandom | base64)" >/dev/null
kadmin.local -q "addprinc -randkey HTTP/localhost@$REALM" >/dev/null
kadmin.local -q "ktadd -k $DIR/http.keytab HTTP/localhost@$REALM" >/dev/null
kadmin.local -q "addprinc -pw $USER_PASS $USER_NAME@$REALM" >/dev/null
kadmin.local -q "ktadd -k $DIR/user.keytab -norandkey $USER_NAME@$REALM" >/dev/null

krb5kdc -P "$DIR/krb5kdc.pid"
for _ in 1 2 3 4 5 6 7 8 9 10; do
    [ -s "$DIR/krb5kdc.pid" ] && break
    sleep 0.5
done
echo "Kerberos realm $REALM ready in $DIR (KDC pid $(cat "$DIR/krb5kdc.pid")); user $USER_NAME / $USER_PASS"
