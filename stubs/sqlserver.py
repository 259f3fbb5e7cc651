# Stand-in for SQL Server, for tests and try-outs only; no SQL Server can be had here.
# It speaks the part of TDS 7.4 that System.Data.SqlClient uses for one parameterised query
# (prelogin without encryption, login without a credential check, sp_executesql with nvarchar
# parameters, int or NULL result columns) and runs each query in an in-memory sqlite3 database
# loaded from a seed script. One connection is served at a time, until the client closes it.
# Usage: python3 stubs/sqlserver.py <port, 0 = any free port> <seed.sql>
import re
import socket
import sqlite3
import struct
import sys


def receive(conn, count):
    data = b''
    while len(data) < count:
        chunk = conn.recv(count - len(data))
        if not chunk:
            raise EOFError
        data += chunk
    return data


def read_message(conn):
    body = b''
    while True:
        kind, status, length = struct.unpack('>BBH4x', receive(conn, 8))
        body += receive(conn, length - 8)
        if status & 0x01:
            return kind, body


def send(conn, body):  # one packet: this caller's answers are far below the packet size
    conn.sendall(struct.pack('>BBHHBB', 0x04, 0x01, len(body) + 8, 0, 1, 0) + body)


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def token(kind, data):
    return bytes([kind]) + struct.pack('<H', len(data)) + data


def done(kind, status, command, count):
    return struct.pack('<BHHQ', kind, status, command, count)


def prelogin_answer():
    # VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
    options = [(0, bytes([10, 0, 0, 0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
    table, data = b'', b''
    for option, value in options:
        table += struct.pack('>BHH', option, len(options) * 5 + 1 + len(data), len(value))
        data += value
    return table + b'\xff' + data


def login_answer():
    collation = bytes([7, 5]) + bytes.fromhex('0904D00034') + b'\x00'
    ack = b'\x01' + bytes.fromhex('74000004') + b_varchar('sqlserver stand-in') + bytes([10, 0, 0, 0])
    return token(0xE3, collation) + token(0xAD, ack) + done(0xFD, 0, 0, 0)


def rpc_answer(db, body):
    pos = struct.unpack_from('<I', body)[0] + 6  # ALL_HEADERS, 0xFFFF, proc id, option flags
    params = []
    while pos < len(body):
        name = body[pos + 1:pos + 1 + 2 * body[pos]].decode('utf-16-le')
        pos += 1 + 2 * body[pos] + 2 + 2 + 5  # name, status, type, max length, collation
        size = struct.unpack_from('<H', body, pos)[0]
        pos += 2
        params.append((name, None if size == 0xFFFF else body[pos:pos + size].decode('utf-16-le')))
        pos += 0 if size == 0xFFFF else size
    statement = re.sub(r'(?is)\bselect\s+top\s+(\d+)\s+(.*)', r'select \2 limit \1', params[0][1])
    cursor = db.execute(statement, {name[1:]: value for name, value in params[2:]})
    rows = cursor.fetchall()
    answer = b''
    if cursor.description:
        answer += b'\x81' + struct.pack('<H', len(cursor.description))
        for column in cursor.description:
            answer += struct.pack('<IHBB', 0, 0x0001, 0x26, 4) + b_varchar(column[0])
        for row in rows:
            answer += b'\xd1' + b''.join(b'\x00' if v is None else struct.pack('<Bi', 4, v) for v in row)
    answer += done(0xFF, 0x0010, 0x00C1, len(rows))
    return answer + b'\x79' + struct.pack('<i', 0) + done(0xFE, 0, 0x00E0, 0)


def main():
    db = sqlite3.connect(':memory:')
    with open(sys.argv[2], encoding='utf-8') as seed:
        db.executescript(seed.read())
    server = socket.create_server(('127.0.0.1', int(sys.argv[1])))
    print(server.getsockname()[1], flush=True)
    answers = {0x12: lambda body: prelogin_answer(), 0x10: lambda body: login_answer(),
               0x03: lambda body: rpc_answer(db, body)}
    while True:
        conn = server.accept()[0]
        with conn:
            try:
                while True:
                    kind, body = read_message(conn)
                    if kind in answers:
                        send(conn, answers[kind](body))
            except (EOFError, OSError, sqlite3.Error):
                pass  # a failed query drops the connection, and the client sees an error


if __name__ == '__main__':
    main()
