{"response":[{"name":"world0","lastmod":1700000000,"filesize":32}]}
