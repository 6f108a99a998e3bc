#!/usr/bin/env bash
# Starts the sync engine as a user would, from the install directory that `bash .ci/run` (or
# `dotnet build PELTERIA.sln`) fills: RabbitMQ (MSMQ under Mono), the PELTERIA server stand-in on
# 127.0.0.1:8085, and PELTERIAService.exe under mono-service. A missing settings.pelteria is taken from
# example/settings.pelteria (one ACT! database, install/ACTData/ACTDemo.pad, and one PELTERIA user, "demo").
# Stop: kill -TERM $(cat /tmp/pelteria-service.lock)
set -e
cd "$(dirname "$0")/.."
inst="$PWD/install/"
export MONO_IOMAP=all
[ -f "$inst/settings.pelteria" ] || sed "s#@INSTALL@#$inst#" example/settings.pelteria > "$inst/settings.pelteria"
# The installed version, which setup writes: HKLM Software\Norreren\PELTERIA\Version (Mono's registry), when missing,
# from the version the build stamps on PELTERIAService.exe.
csharp -e 'var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Norreren\PELTERIA");
  if (k.GetValue("Version") == null) k.SetValue("Version", System.Reflection.AssemblyName.GetAssemblyName("'"$inst"'PELTERIAService.exe").Version.ToString(3)); k.Close();'
if ! rabbitmqctl status >/dev/null 2>&1; then
  (rabbitmq-server > /tmp/rabbitmq.log 2>&1 &)
  for i in $(seq 1 60); do rabbitmqctl status >/dev/null 2>&1 && break; sleep 2; done
fi
# What already runs (the service, the stand-in on 8085, the Xvfb) is not started twice.
if [ -f /tmp/pelteria-service.lock ] && kill -0 "$(cat /tmp/pelteria-service.lock)" 2>/dev/null; then
  echo "PELTERIAService is already running (pid $(cat /tmp/pelteria-service.lock))"; exit 1
fi
(: < /dev/tcp/127.0.0.1/8085) 2>/dev/null ||
  (mono "$inst/PELTERIAServer.exe" 8085 "$inst/PELTERIAServerData" > /tmp/pelteria-server.log 2>&1 &)
# The engine turns note RTF into text with a WinForms control, which needs an X display.
if [ -z "$DISPLAY" ]; then
  [ -e /tmp/.X11-unix/X87 ] || (Xvfb :87 > /dev/null 2>&1 &)
  export DISPLAY=:87
fi
mono-service -l:/tmp/pelteria-service.lock -d:"$inst" PELTERIAService.exe
sleep 1
kill -0 "$(cat /tmp/pelteria-service.lock 2>/dev/null)" 2>/dev/null || { echo "PELTERIAService did not start"; exit 1; }
echo "PELTERIAService started (pid $(cat /tmp/pelteria-service.lock)); logs in $inst/Log/"
