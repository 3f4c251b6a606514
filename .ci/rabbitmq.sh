# RabbitMQ for System.Messaging on Mono (the activity service): install if missing, start as root
# with its data and log folders in a writable scratch place, wait until it accepts connections.
if [ ! -x /usr/lib/rabbitmq/bin/rabbitmq-server ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q rabbitmq-server
fi
export RABBITMQ_MNESIA_BASE=/tmp/rabbitmq/mnesia RABBITMQ_LOG_BASE=/tmp/rabbitmq/log RABBITMQ_PID_FILE=/tmp/rabbitmq/rabbit.pid
mkdir -p "$RABBITMQ_MNESIA_BASE" "$RABBITMQ_LOG_BASE"
if ! /usr/lib/rabbitmq/bin/rabbitmqctl -q status >/dev/null 2>&1; then
  rm -f "$RABBITMQ_PID_FILE"
  /usr/lib/rabbitmq/bin/rabbitmq-server -detached
fi
/usr/lib/rabbitmq/bin/rabbitmqctl -q --timeout 120 wait "$RABBITMQ_PID_FILE"
