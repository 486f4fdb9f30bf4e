# Sourced by test.sh and start.sh: builds the stand-ins in stubs/ and sets the environment that
# lets Mono find them.
stubs=$(pwd)/stubs
mkdir -p "$stubs/winapi/bin"
gcc -shared -fPIC -O2 -o "$stubs/winapi/bin/libwinapi.so" "$stubs/winapi/winapi.c"
for name in user32 psapi shell32 kernel32; do
    ln -sf libwinapi.so "$stubs/winapi/bin/lib$name.so"
done
export LD_LIBRARY_PATH="$stubs/winapi/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export LD_PRELOAD="$stubs/winapi/bin/libkernel32.so"
export MONO_IOMAP=all
# Debian's ffmpeg stands where FFmpegWrapper looks for its own: ThirdParty\ffmpeg.exe beside the
# program (the tests' PlatformFixture does the same beside the test host).
mkdir -p Allavan.LocalReinforce/bin/Debug/net48/ThirdParty
ln -sf /usr/bin/ffmpeg Allavan.LocalReinforce/bin/Debug/net48/ThirdParty/ffmpeg.exe
# Mono counts a closing connection on port 1177 as a listener there, so wait until none is left
# (states FIN_WAIT1 to CLOSING; a running program's listener and connections are not waited for).
while awk '$2 ~ /:0499$/ && $4 ~ /^0[4-9B]$/ {f=1} END {exit !f}' /proc/net/tcp; do sleep 1; done
