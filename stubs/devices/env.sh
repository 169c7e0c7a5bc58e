# Device stand-ins' environment: source it (`. stubs/devices/env.sh`) before starting mono.
# Builds the serial shim (serialshim.c: DTR/RTS, read timeouts and unplugging on pseudo-terminals)
# into stubs/devices/build/ when missing or older than its source, and adds it to LD_PRELOAD for
# every process started after (the device stand-ins here are started beside the program).
# Interface: after sourcing, $SERIALSHIM is the shim's path and LD_PRELOAD contains it.
_devdir="$(cd "$(dirname "${BASH_SOURCE[0]:-$0}")" && pwd)"
SERIALSHIM="$_devdir/build/serialshim.so"
if [ ! -f "$SERIALSHIM" ] || [ "$_devdir/serialshim.c" -nt "$SERIALSHIM" ]; then
  mkdir -p "$_devdir/build"
  gcc -shared -fPIC -O2 -o "$SERIALSHIM.$$" "$_devdir/serialshim.c" -ldl && mv -f "$SERIALSHIM.$$" "$SERIALSHIM"
fi
case ":${LD_PRELOAD:-}:" in
  *":$SERIALSHIM:"*) ;;
  *) [ -f "$SERIALSHIM" ] && export LD_PRELOAD="$SERIALSHIM${LD_PRELOAD:+:$LD_PRELOAD}" ;;
esac
export SERIALSHIM
unset _devdir
