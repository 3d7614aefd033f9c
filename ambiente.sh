#!/usr/bin/env bash
# Shared by testar.sh and exemplo.sh (sourced, not run): installs what this Debian machine lacks,
# builds, installs the test certificate, starts the stand-ins (stubs/) and MariaDB, and stops
# them again (parar).
set -euo pipefail
raiz=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
dados="$raiz/.dados"
mkdir -p "$dados"

# Settings that point the fixed hosts at the stand-ins on this machine.
export SICREDI_API_URL=http://127.0.0.1:8081
export NFE_WS_URL=http://127.0.0.1:8082
# Test certificate (self-signed, made here; never committed): its serial number.
export CERTIFICADO_SERIE=0A1B2C3D4E5F
# Where the SMTP stand-in (port 2525) saves the messages it receives, one .eml file each.
export EMAILS_RECEBIDOS="$dados/servidores/emails"

instalar() {
    local faltam=()
    command -v mono >/dev/null || faltam+=(mono-complete)
    command -v xvfb-run >/dev/null || faltam+=(xvfb xauth)
    command -v mariadbd >/dev/null || faltam+=(mariadb-server)
    command -v openssl >/dev/null || faltam+=(openssl)
    command -v gcc >/dev/null || faltam+=(gcc)
    if [ ${#faltam[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${faltam[@]}" >/dev/null
    fi
}

construir() {
    dotnet build "$raiz/exemplo/Exemplo.csproj" -nologo -v q
    dotnet build "$raiz/tests/Testes.csproj" -nologo -v q
    dotnet build "$raiz/stubs/Servidores/Servidores.csproj" -nologo -v q
}

certificado() {
    # Certificado.SelecionarCertificado opens the store as "MY" (Windows ignores case); Mono's
    # store folders are case-sensitive, so MY is made a link to My.
    local lojas="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs"
    mkdir -p "$lojas"
    [ -e "$lojas/MY" ] || ln -sfn My "$lojas/MY"
    case "$(certmgr -list -c My 2>/dev/null)" in *"CN=EMPRESA TESTE LTDA"*) return ;; esac
    local t; t=$(mktemp -d)
    # Mono loses the private key when d, dP, dQ or qInv is a byte short (about one key in 60):
    # a new key until all four are at full length (rows 5 and 8-10 of asn1parse).
    until openssl genrsa -traditional -out "$t/nano.key" 2048 2>/dev/null && openssl asn1parse -in "$t/nano.key" |
        awk -F'l= *' 'NR==5 && $3+0<256 || NR>7 && $3+0<128 {exit 1}'; do :; done
    openssl req -x509 -new -key "$t/nano.key" -out "$t/nano.pem" -days 3650 \
        -subj "/CN=EMPRESA TESTE LTDA:12345678000195" -set_serial 0x$CERTIFICADO_SERIE \
        -addext keyUsage=critical,digitalSignature 2>/dev/null
    openssl pkcs12 -export -legacy -in "$t/nano.pem" -inkey "$t/nano.key" -out "$t/nano.pfx" -passout pass:nano
    openssl x509 -in "$t/nano.pem" -outform DER -out "$t/nano.cer"
    certmgr -importKey -c -p nano My "$t/nano.pfx" >/dev/null
    certmgr -add -c My "$t/nano.cer" >/dev/null
    rm -rf "$t"
}

esperar_porta() {
    for _ in $(seq 1 150); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "porta $1 não respondeu" >&2
    return 1
}

# Ports of the stand-ins in stubs/Servidores that are waited for.
portas="8081 8082 14330 2525"

iniciar_servidores() {
    dotnet "$raiz/stubs/Servidores/bin/Debug/net10.0/Servidores.dll" "$dados/servidores" > "$dados/servidores.log" 2>&1 &
    echo $! > "$dados/servidores.pid"
    for p in $portas; do esperar_porta $p; done
}

# Central database (MariaDB, real): its own data folder and socket, TCP on 127.0.0.1:3306; made
# anew on each start with alleZo/sql/central.sql and the test rows.
export SENHA_CENTRAL=nano123
iniciar_mariadb() {
    local bd="$dados/mariadb"
    [ -d "$bd/mysql" ] || mariadb-install-db --user=root --datadir="$bd" >/dev/null
    mariadbd --user=root --datadir="$bd" --socket="$bd/mysqld.sock" --pid-file="$bd/mysqld.pid" \
        --bind-address=127.0.0.1 --port=3306 > "$dados/mariadb.log" 2>&1 &
    echo $! > "$dados/mariadb.pid"
    esperar_porta 3306
    mariadb --socket="$bd/mysqld.sock" -uroot <<SQL
DROP DATABASE IF EXISTS nanocentral;
CREATE DATABASE nanocentral;
CREATE USER IF NOT EXISTS 'nano'@'localhost' IDENTIFIED BY '$SENHA_CENTRAL';
GRANT ALL ON nanocentral.* TO 'nano'@'localhost';
SQL
    cat "$raiz/alleZo/sql/central.sql" "$raiz/tests/dados/central.sql" | mariadb --socket="$bd/mysqld.sock" -uroot nanocentral
}

# Creates the ERP catalog $1 afresh through SqlClient, as tests/BancoErp.cs does: drops it, creates
# it, runs alleZo/sql/erp.sql in it, then any further SQL files given (the ERP's own rows).
catalogo_erp() {
    local arquivos="$raiz/alleZo/sql/erp.sql" a
    for a in "${@:2}"; do arquivos+=":$a"; done
    ERP_CATALOGO="$1" ERP_ARQUIVOS="$arquivos" csharp -r:System.Data -e '
        System.Action<string, string> sql = (catalogo, texto) => {
            using (var c = new System.Data.SqlClient.SqlConnection("Data Source=127.0.0.1,14330;Initial Catalog=" + catalogo + ";User ID=erp;Password=erp"))
            { c.Open(); new System.Data.SqlClient.SqlCommand(texto, c).ExecuteNonQuery(); } };
        string nome = System.Environment.GetEnvironmentVariable("ERP_CATALOGO");
        try { sql("master", "DROP DATABASE [" + nome + "]"); } catch (System.Data.SqlClient.SqlException) { }
        try {
            sql("master", "CREATE DATABASE [" + nome + "]");
            foreach (string f in System.Environment.GetEnvironmentVariable("ERP_ARQUIVOS").Split(char.Parse(":"))) sql(nome, System.IO.File.ReadAllText(f));
        } catch (System.Exception e) { System.Console.Error.WriteLine(e.Message); System.Environment.Exit(1); }'
}

preparar() {
    instalar
    construir
    certificado
    iniciar_servidores
    iniciar_mariadb
}

parar() {
    for p in servidores mariadb; do
        if [ -f "$dados/$p.pid" ]; then
            kill "$(cat "$dados/$p.pid")" 2>/dev/null || true
            rm -f "$dados/$p.pid"
        fi
    done
}
