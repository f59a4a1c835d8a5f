#!/bin/sh
# Browser stand-in for sign-in runs against the Google API stand-in (set BROWSER to this file).
# It fetches the sign-in address it is given, following redirects, so the stand-in's authorize answer
# leads curl on to the program's loopback callback. When $GOOGLE_API_BASE is set, an address that is
# not already on loopback gets that scheme, host and port instead (path and query kept). Prints nothing.
url="$1"
rest="${url#*://}"
case "$rest" in
  localhost[:/]*|127.0.0.1[:/]*) ;;
  *) if [ -n "$GOOGLE_API_BASE" ]; then
       case "$rest" in
         */*) url="${GOOGLE_API_BASE%/}/${rest#*/}" ;;
         *) url="${GOOGLE_API_BASE%/}/" ;;
       esac
     fi ;;
esac
exec curl -s -L --noproxy '*' -o /dev/null "$url"
