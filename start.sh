#!/usr/bin/env bash
# Runs the service (006) under mono-service in the foreground until Ctrl-C or SIGTERM, from .run/
# laid out as the installer lays out its folder: the exe, its config and a DbHandlers folder with
# only the plug-ins (009 and 014), the data folder and the messenger server's community database.
# Builds when an output is missing; creates the databases when .run/data is absent.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
if ! command -v mono >/dev/null || ! command -v mono-service >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
root="$PWD"
run="$root/.run"
app=006_WeldefenCoolendar2WinServiceForC/bin/Release
mig=008_WeldefenCoolendarMigrationApi/bin/Release
plugins="009_WeldefenCoolendar2ApiData/bin/Release/Weldefen.Coolendar2Api.Data.CoolMessengerSqlCe.dll
014_WeldefenCoolendar2ApiData/bin/Release/Weldefen.Coolendar2Api.Data.SqlCe.dll"

for f in $app/Coolendar2WinServiceForCoolMessenger.exe $mig/Weldefen.CoolendarMigrationApi.dll $plugins; do
  if [ ! -e "$f" ]; then
    dotnet build Coolendar2.slnx -c Release -nologo -clp:ErrorsOnly
    break
  fi
done

# mono-service takes its working folder as the application folder and reads <exe>.config there.
mkdir -p "$run"
rm -rf "$run/DbHandlers"
mkdir "$run/DbHandlers"
cp -r $app/. "$run/"
for p in $plugins; do
  # The plug-ins' own dependencies (the SQL CE stand-in, LunisolarDate) load from the application folder.
  cp -n "$(dirname "$p")"/*.dll "$run/"
  rm -f "$run/$(basename "$p")"
  cp "$p" "$run/DbHandlers/"
done

cd "$run"
if [ ! -d data ]; then
  # As the installer does: the data folder, then the calendar database through the migration API at
  # the current schema version; the community database is made from the stand-in schema.
  cat > prepare.cs <<'EOF'
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using Weldefen.CoolendarMigrationApi.Data;

static class Prepare
{
    static void Main(string[] args)
    {
        var connectionStrings = ConfigurationManager.OpenExeConfiguration(Path.GetFullPath("Coolendar2WinServiceForCoolMessenger.exe")).ConnectionStrings.ConnectionStrings;
        var coolendarDb = connectionStrings["Coolendar2CoolendarDb"].ConnectionString;
        SupportedDbms.SqlCe.CreateCoolendarDb(coolendarDb, new System.Version(2, 0, 1), false);

        var communityDb = connectionStrings["Coolendar2CommunityDb"].ConnectionString;
        Directory.CreateDirectory(Path.GetDirectoryName(new SqlCeConnectionStringBuilder(communityDb).DataSource));
        new SqlCeEngine(communityDb).CreateDatabase();
        using (var connection = new SqlCeConnection(communityDb))
        {
            connection.Open();
            foreach (var sql in File.ReadAllText(args[0]).Split(';'))
                if (sql.Trim().Length > 0)
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
        }
    }
}
EOF
  rm -rf CoolMessenger
  mkdir data
  if ! { mcs -nologo -out:prepare.exe -r:System.Configuration.dll -r:"$root/$mig/Weldefen.CoolendarMigrationApi.dll" \
           -r:System.Data.dll -r:System.Data.SqlServerCe.dll prepare.cs &&
         MONO_PATH="$root/$mig" mono prepare.exe "$root/stubs/CommunityDb/CoolMessengerCommunityDb.sql"; }; then
    rm -rf data CoolMessenger
    exit 1
  fi
  rm -f prepare.cs prepare.exe
fi

address="$(sed -n 's/.*key="Coolendar2Address_Http" value="\([^"]*\)".*/\1/p' Coolendar2WinServiceForCoolMessenger.exe.config)"
# Mono writes event log entries as files under .run/eventlog.
export MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:$run/eventlog}"
echo "Core: $address/Core.svc  FileStorage: $address/FileStorage.svc  event log: $run/eventlog  (Ctrl-C stops)"
exec mono-service --no-daemon -l:"$run/service.lock" -d:"$run" Coolendar2WinServiceForCoolMessenger.exe
