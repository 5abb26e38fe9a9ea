#!/usr/bin/env python3
"""Stand-in for a serial device server, for the lab network (see lab.sh).

It speaks the framed protocol of MessageProtocolHelper over UDP and TCP on the search,
configuration and firmware ports, and on a serial line: a pseudo-terminal whose other end it links
at OUT/ttyDevice and keeps open in raw mode. It answers:
  search (0xAC)        with its INI reply, when company and family match or are "*";
  get configuration    (0xAA) block by block, with the number of blocks in every reply;
  set configuration    (0xAB) by storing each block, so the next get returns it;
  firmware blocks      (0xAD firmware, 0xA1 private label, 0xA2 recovery image) by acknowledging
                       each and writing the whole image to OUT/received_<code>.bin after the last.
Identity, ports and first configuration come from device.ini beside it.
Usage: device.py [--ini FILE] [--out DIR]
"""
import argparse, os, re, socket, struct, threading, tty, zlib

SEARCH_PORT, CONFIG_PORT, FIRMWARE_PORT = 5010, 9999, 5020
START, END, ACK, NACK = 0xFF, 0x55, 0xBA, 0xBB
SEARCH, SET_CONFIG, GET_CONFIG = 0xAC, 0xAB, 0xAA
FIRMWARE_CODES = {0xAD: 'firmware', 0xA1: 'privatelabel', 0xA2: 'recovery'}
HEADER = 16          # start, size(2), type, response type, info size, MAC(6), total(2), current(2)
BROADCAST_MAC = b'\xff' * 6


def read_sections(text):
    """[name] -> body lines, keeping the order and the case of keys."""
    sections, name = {}, None
    for line in text.splitlines():
        line = line.strip()
        if not line or line.startswith(';'):
            continue
        m = re.match(r'^\[(.+)\]$', line)
        if m:
            name = m.group(1)
            sections[name] = []
        elif name:
            sections[name].append(line)
    return sections


def keys(lines):
    return dict(line.split('=', 1) for line in lines if '=' in line)


def section_text(name, lines):
    return '[%s]\r\n%s\r\n' % (name, ''.join(l + '\r\n' for l in lines))


class Device:
    def __init__(self, ini, out):
        sections = read_sections(open(ini).read())
        self.info = keys(sections['Device_Info'])
        self.ports = [sections['Port%d' % n] for n in range(1, 9) if 'Port%d' % n in sections]
        self.mac = bytes.fromhex(self.info['MAC'])
        self.out = out
        names = ['General', 'Network']
        for n in range(1, len(self.ports) + 1):
            names += ['Port%d_Serial' % n, 'Port%d_Socket' % n, 'Port%d_Advanced' % n]
        # block i + 1 holds the section names[i], as ConfigurationEngene numbers them
        self.blocks = {i + 1: section_text(name, sections[name]) for i, name in enumerate(names)}
        self.images = {}
        self.lock = threading.Lock()

    def search_reply(self):
        name = keys(read_sections(self.blocks[1]).get('General', [])).get('server_name', '')
        identity = ['%s=%s' % (k, v) for k, v in self.info.items()] + ['Name=' + name]
        text = section_text('Device_Info', identity)
        text += section_text('General', ['PortsNumber=%d' % len(self.ports)])
        for n, lines in enumerate(self.ports, 1):
            text += section_text('Port%d' % n, lines)
        return text.encode('ascii')

    def answer(self, code, total, current, payload):
        """The reply's (type, total, current, payload), or None to stay silent."""
        with self.lock:
            if code == SEARCH:
                m = re.search(r'Device="/([^/]*)/([^/]*)/', payload.decode('ascii', 'replace'))
                if not m or m.group(1) not in ('*', self.info['Mfg']) or m.group(2) not in ('*', self.info['Family']):
                    return None
                return ACK, 1, 1, self.search_reply()
            if code == GET_CONFIG:
                if current not in self.blocks:
                    return NACK, len(self.blocks), current, b''
                return ACK, len(self.blocks), current, self.blocks[current].encode('ascii')
            if code == SET_CONFIG:
                if current not in self.blocks:
                    return NACK, total, current, b''
                self.blocks[current] = payload.decode('ascii')
                return ACK, total, current, b''
            if code in FIRMWARE_CODES:
                image = self.images.setdefault(code, {})
                if current == 1:
                    image.clear()
                image[current] = payload
                if current == total:
                    path = os.path.join(self.out, 'received_%s.bin' % FIRMWARE_CODES[code])
                    with open(path, 'wb') as f:
                        f.write(b''.join(image[i] for i in sorted(image)))
                return ACK, total, current, b''
            return NACK, total, current, b''


def frame(mac, kind, request_code, total, current, payload):
    body = bytes([kind, request_code, 10]) + mac + struct.pack('>HH', total, current) + payload
    return bytes([START]) + struct.pack('>H', len(body)) + body + struct.pack('>I', zlib.crc32(body)) + bytes([END])


def handle(device, data):
    """The reply bytes to one received frame, or None."""
    if len(data) < HEADER + 5 or data[0] != START or data[-1] != END:
        return None
    body = data[3:-5]
    if struct.unpack('>H', data[1:3])[0] != len(body) or data[4] != 0:
        return None
    code, mac = data[3], data[6:12]
    if mac not in (BROADCAST_MAC, device.mac):
        return None
    total, current = struct.unpack('>HH', data[12:16])
    if struct.unpack('>I', data[-5:-1])[0] != zlib.crc32(body):
        return frame(device.mac, NACK, code, total, current, b'')
    reply = device.answer(code, total, current, data[HEADER:-5])
    return reply and frame(device.mac, reply[0], code, reply[1], reply[2], reply[3])


def serve_udp(device, port):
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    sock.bind(('', port))
    while True:
        data, peer = sock.recvfrom(65535)
        reply = handle(device, data)
        if reply:
            sock.sendto(reply, peer)


def read_exactly(recv, count):
    data = b''
    while len(data) < count:
        chunk = recv(count - len(data))
        if not chunk:
            return None
        data += chunk
    return data


def serve_stream(device, recv, send):
    """Answers the frames that recv(count) reads with send(reply): a TCP connection or the line."""
    while True:
        head = read_exactly(recv, 3)
        rest = head and read_exactly(recv, struct.unpack('>H', head[1:3])[0] + 5)
        if not rest:
            return
        reply = handle(device, head + rest)
        if reply:
            send(reply)


def serve_tcp_client(device, conn):
    with conn:
        serve_stream(device, conn.recv, conn.sendall)


def write_all(fd, data):
    while data:
        data = data[os.write(fd, data):]


def open_line(link):
    """The serial line: a pseudo-terminal whose slave, kept open here in raw mode so that bytes
    pass unchanged and the line stays up, the program opens through link. Returns the master."""
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    return master


def serve_serial(device, master):
    serve_stream(device, lambda count: os.read(master, count), lambda reply: write_all(master, reply))


def serve_tcp(device, port):
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(('', port))
    server.listen(8)
    while True:
        conn, _ = server.accept()
        threading.Thread(target=serve_tcp_client, args=(device, conn), daemon=True).start()


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    parser = argparse.ArgumentParser()
    parser.add_argument('--ini', default=os.path.join(here, 'device.ini'))
    parser.add_argument('--out', default='.')
    args = parser.parse_args()
    device = Device(args.ini, args.out)
    threads = [threading.Thread(target=serve, args=(device, port), daemon=True)
               for port in (SEARCH_PORT, CONFIG_PORT, FIRMWARE_PORT) for serve in (serve_udp, serve_tcp)]
    master = open_line(os.path.join(args.out, 'ttyDevice'))
    threads.append(threading.Thread(target=serve_serial, args=(device, master), daemon=True))
    for t in threads:
        t.start()
    print('device stand-in %s listening' % device.info['IPAddr'], flush=True)
    for t in threads:
        t.join()


if __name__ == '__main__':
    main()
